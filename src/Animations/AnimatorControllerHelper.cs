/*
 * Keeps a serialized list of named Animators and switches between them, with at most one marked
 * current. The play methods stop the current animator, find an entry by name, activate its
 * GameObject, enable the Animator and make that entry current. The stop methods disable an
 * Animator and set its GameObject active or inactive according to the show flag. ExecuteInEditMode
 * lets the component run in the editor too.
 */
using UnityEngine;

namespace Animations
{
	[System.Serializable]
	public class AnimatorInfo
	{
		public string name;
		public Animator animator;
	}

    [ExecuteInEditMode]
	public class AnimatorControllerHelper : MonoBehaviour 
	{
		[SerializeField]
		AnimatorInfo[] Animators;

		AnimatorInfo _currentAnimatorInfo;
		public AnimatorInfo CurrentAnimatorInfo { get { return _currentAnimatorInfo; } }

		public void ResetAnimators()
		{
			// Disables and hides every entry but leaves the current reference pointing at its
			// entry.
			for (int i = 0; i < Animators.Length; i++)
			{
				Animators[i].animator.enabled = false;
				Animators[i].animator.gameObject.SetActive(false);
			}
		}

		public void StopCurrentAnimator(string name, bool show = true)
		{
			// A matching current entry is stopped directly. Otherwise every entry with that name
			// is stopped, duplicates included.
			if (_currentAnimatorInfo != null && _currentAnimatorInfo.name == name)
			{
				_currentAnimatorInfo.animator.enabled = false;
				_currentAnimatorInfo.animator.gameObject.SetActive(show);
			}
			else
			{ 
				for (int i = 0; i < Animators.Length; i++)
				{
					if (Animators[i].name == name)
					{
						Animators[i].animator.enabled = false;
						Animators[i].animator.gameObject.SetActive(show);
					}
				}
			}
		}
		
		public void StopCurrentAnimator(bool show = true)
		{
			if (_currentAnimatorInfo != null && _currentAnimatorInfo.animator != null)
			{
				_currentAnimatorInfo.animator.enabled = false;
				_currentAnimatorInfo.animator.gameObject.SetActive(show);
			}
		}

		public bool PlayCurrentAnimator(string fullName, string stateName)
		{
			bool result = PlayCurrentAnimator(fullName);
			if (_currentAnimatorInfo != null)
			{
				_currentAnimatorInfo.animator.Play(stateName);
			}
			
			return result;
		}

		public bool PlayCurrentAnimator(string fullName, bool stopShow = true)
		{
			// The previous current animator is stopped first, even when no entry matches fullName.
			// stopShow decides whether its GameObject stays shown.
			StopCurrentAnimator(stopShow);

			for (int i = 0; i < Animators.Length; i++)
			{
				if (Animators[i].name == fullName)
				{
					_currentAnimatorInfo = Animators[i];
					if (!_currentAnimatorInfo.animator.gameObject.activeSelf) _currentAnimatorInfo.animator.gameObject.SetActive(true);
					_currentAnimatorInfo.animator.enabled = true;
					return true;
				}
			}

			// On no match, the current reference keeps pointing at the previously current entry.
			return false;
		}
	}
}
