// Stand-in for InControl's devices: gamepads that the host attaches and detaches, with control values it sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickX, LeftStickY, RightStickX, RightStickY,
		DPadUp, DPadDown, DPadLeft, DPadRight, DPadX, DPadY,
		Action1, Action2, Action3, Action4, LeftBumper, RightBumper, LeftTrigger, RightTrigger, Command, Menu
	}

	public class InputDevice
	{
		internal static int count;
		readonly Dictionary<InputControlType, float> values = new Dictionary<InputControlType, float>();
		public string Name;
		public Guid GUID;

		public InputDevice(string name)
		{
			Name = name;
			GUID = new Guid(++count, 0, 0, new byte[8]);
		}

		// Host: the control's value (buttons 0 or 1, axes -1..1).
		public void SetValue(InputControlType control, float value)
		{
			values[control] = value;
		}

		public float GetValue(InputControlType control)
		{
			float v;
			return values.TryGetValue(control, out v) ? v : 0f;
		}
	}

	public static class InputManager
	{
		internal static readonly List<InputDevice> Devices = new List<InputDevice>();
		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;
		public static event Action<InputDevice> OnActiveDeviceChanged;

		static InputManager()
		{
			Engine.Resetting += () =>
			{
				Devices.Clear();
				InputDevice.count = 0;
				OnDeviceAttached = OnDeviceDetached = OnActiveDeviceChanged = null;
			};
		}

		// The device attached last (null when none).
		public static InputDevice ActiveDevice
		{
			// Here the active device is just the one attached last, or null when none; in
			// InControl it is the device with the most recent input, and InputDevice.Null rather
			// than null when there is none.
			get { return Devices.Count > 0 ? Devices[Devices.Count - 1] : null; }
		}

		// Host: plugs a gamepad in.
		public static void AttachDevice(InputDevice device)
		{
			if (Devices.Contains(device)) return;
			Devices.Add(device);
			if (OnDeviceAttached != null) OnDeviceAttached(device);
			if (OnActiveDeviceChanged != null) OnActiveDeviceChanged(device);
		}

		// Host: unplugs a gamepad.
		public static void DetachDevice(InputDevice device)
		{
			bool wasActive = ActiveDevice == device;
			if (!Devices.Remove(device)) return;
			if (OnDeviceDetached != null) OnDeviceDetached(device);
			if (wasActive && ActiveDevice != null && OnActiveDeviceChanged != null) OnActiveDeviceChanged(ActiveDevice);
		}
	}

	public static class UnityInputDeviceManager
	{
		public static void DEBUG_PS4(string message)
		{
			Engine.Log(message);
		}
	}

	public class TouchManager : MonoBehaviour { }

	public class InControlInputModule : MonoBehaviour
	{
		public bool allowMouseInput = true;
	}
}
