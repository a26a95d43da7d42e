/*
 * Base for selectable objects. clicked updates the selection through the select setter, which
 * calls the virtual OnSelect hook, and then passes the object itself to the press callback.
 * Position and scale read and write the Transform returned by movieClip, which is null in this
 * base class, so subclasses must override movieClip before using them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace itemsLib
{
    /// <summary>
	/// Базовый объект для выбора в фарме (товар или продукция). Здесь отрабатывает общая логика выделения.
	/// </summary>
	public class TInteractiveObject
	{
		/// <summary>
		/// Может ли данны объект отмениться (отжаться), как это происходит в фотки. 
		/// </summary>
		public bool canUnselect = false;
		
		public virtual Transform movieClip
		{ get { return null; } }

        protected Transform _checkMark;

        private bool _selected;

        public virtual bool select
		{
			get
			{
				return _selected;
			}
			set
			{
				_selected = value;

				OnSelect(value);
			}
		}

		protected Action<object> _onPress;

		protected Vector2 _checkShift;

		/// <summary>
		/// Stores the press callback that clicked invokes.
		/// </summary>
		public void init(Transform obj, Action<object> onPress)
		{ 
			_onPress = onPress;
		}
        
		/// <summary>
		/// With canUnselect, a click toggles the selection; without it, every click selects, and
		/// OnSelect(true) runs again even when the object is already selected.
		/// </summary>
		public void clicked () {
			if (canUnselect) {
				select = ! select;
			} else {
				select = true;
			}
			if (_onPress != null)
				_onPress(this);
		}

		protected virtual void OnSelect(bool selected)
		{ 
		}

		public virtual Vector2 position
		{
            get
            {
                return movieClip.localPosition;
            }
			// Writes only x and y and keeps z; the Transform is touched only when a value differs.
			set {
                var pos = movieClip.localPosition;
                if (pos.x != value.x || pos.y != value.y)
                {
                    pos.x = value.x;
                    pos.y = value.y;
                    movieClip.localPosition = pos;
                }
			}
		}		

		public virtual Vector2 scale
		{
			get{ return movieClip.localScale; }
			// Same as position: only x and y change, z is kept.
			set {
                var scalee = movieClip.localScale;
                if (scalee.x != value.x || scalee.y != value.y)
                {
                    scalee.x = value.x;
                    scalee.y = value.y;
                    movieClip.localScale = scalee;
                }
			}
		}

		public virtual void Reset(){}
		
		public virtual void free(object e = null)
		{}
	}
}
