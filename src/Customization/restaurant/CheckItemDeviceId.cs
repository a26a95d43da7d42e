/*
 * Answers yes-or-no questions about integer item device types: each method returns true when the
 * type is in its own fixed case list and false otherwise. No state is kept between calls. The
 * lists overlap heavily, so adding a device type usually means editing several methods.
 * disableRestartDevices has no cases and returns false for every input.
 */
using utils;

namespace Customization.restaurant
{
	public class CheckItemDeviceId : ICheckItemDeviceId
	{
		public CheckItemDeviceId()
		{
		}

		/// <summary>
		/// This is the widest list here. 10110 appears in it and in twoDishesDevices but not in
		/// enableRestartDevices, singleRecipeDevices or threeDishesDevices.
		/// </summary>
		public bool allSpecialDevices(int itemDeviceType)
		{
			switch (itemDeviceType)
			{
				case 10135:
				case 10137:
                case 10192:
                case 10193:
                case 10050:
                case 10060:
                case 10070:
                case 10095:
                case 10110:
                case 10143:
                case 10150:
                case 10156:
                case 10163:
					return true;
				default:
					return false;
			}
		}

		public bool disableRestartDevices(int itemDeviceType)
		{
			switch (itemDeviceType)
			{
				default:
					return false;
			}
		}

		/// <summary>
		/// Holds the same set as singleRecipeDevices; both are allSpecialDevices without 10110.
		/// </summary>
		public bool enableRestartDevices(int itemDeviceType)
		{
			switch (itemDeviceType)
			{
				case 10135:
                case 10137:
                case 10192:
                case 10193:
                case 10050:
                case 10060:
                case 10070:
                case 10095:
                case 10143:
                case 10150:
                case 10156:
                case 10163:
					return true;
				default:
					return false;
			}
		}

		public bool singleRecipeDevices(int itemDeviceType)
		{
			switch (itemDeviceType)
			{
				case 10135:
                case 10137:
                case 10192:
                case 10193:
                case 10050:
                case 10060:
                case 10070:
                case 10095:
                case 10143:
                case 10150:
                case 10156:
                case 10163:
					return true;
				default:
					return false;
			}
		}

		public bool twoDishesDevices(int itemDeviceType)
		{
			switch(itemDeviceType)
			{
                case 10060:
                case 10110:
                case 10143:
				return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// This is allSpecialDevices without 10110 and 10143. 10060 is the only type that is true
		/// both here and in twoDishesDevices.
		/// </summary>
		public bool threeDishesDevices(int itemDeviceType)
		{
			switch (itemDeviceType)
			{
                case 10135:
                case 10137:
                case 10192:
                case 10193:
                case 10050:
                case 10060:
                case 10070:
                case 10095:
                case 10150:
                case 10156:
                case 10163:
				return true;
				default:
					return false;
			}
		}
	}
}
