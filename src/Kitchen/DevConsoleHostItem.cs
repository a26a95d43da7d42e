namespace Kitchen
{
	using Engine.Bindings;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// One row of the console's host list (the model's hosts through a collection binding): the
	/// host's name and whether it is the active one.
	/// </summary>
	public class DevConsoleHostItem : MonoBehaviour, ICollectionItem
	{
		[SerializeField]
		Text _name;

		[SerializeField]
		Toggle _active;

		public void init(object data, MonoBehaviour owner)
		{
			var host = (DevConsolePopupModel.HostInfo)data;
			_name.text = host.name;
			_active.isOn = host.isActive;
		}
	}
}
