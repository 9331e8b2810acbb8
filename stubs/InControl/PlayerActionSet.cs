// Stand-in for InControl's action sets: actions bound to keys and gamepad controls, updated once a frame before Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public enum Key { A, D, S, W, Space, Return, Escape, LeftArrow, RightArrow, UpArrow, DownArrow }

	public class PlayerActionSet
	{
		static readonly List<PlayerActionSet> sets = new List<PlayerActionSet>();
		readonly List<PlayerAction> actions = new List<PlayerAction>();

		static PlayerActionSet()
		{
			Engine.BeforeUpdate += UpdateAll;
			Engine.Resetting += sets.Clear;
		}

		protected PlayerActionSet()
		{
			sets.Add(this);
		}

		protected PlayerAction CreatePlayerAction(string name)
		{
			// The name is not kept here; in InControl it becomes the action's Name.
			PlayerAction action = new PlayerAction();
			actions.Add(action);
			return action;
		}

		static void UpdateAll()
		{
			foreach (PlayerActionSet set in sets)
			{
				foreach (PlayerAction action in set.actions) action.Update();
			}
		}
	}

	public class PlayerAction
	{
		readonly List<KeyCode> keys = new List<KeyCode>();
		readonly List<InputControlType> controls = new List<InputControlType>();
		float lastValue;

		public float Value { get; private set; }
		public bool IsPressed { get { return Value > 0f; } }
		public bool WasPressed { get { return Value > 0f && lastValue <= 0f; } }
		public bool WasReleased { get { return Value <= 0f && lastValue > 0f; } }
		public bool HasChanged { get { return Value != lastValue; } }

		public void AddDefaultBinding(Key key)
		{
			KeyCode code = (KeyCode)Enum.Parse(typeof(KeyCode), key.ToString());
			if (!keys.Contains(code)) keys.Add(code);
		}

		public void AddDefaultBinding(InputControlType control)
		{
			if (!controls.Contains(control)) controls.Add(control);
		}

		public void ClearBindings()
		{
			keys.Clear();
			controls.Clear();
		}

		// The strongest of the bound keys (1 while held) and the bound controls of every attached device.
		internal void Update()
		{
			lastValue = Value;
			float v = 0f;
			foreach (KeyCode key in keys)
			{
				if (Input.GetKey(key)) v = 1f;
			}
			// Every attached device counts here; in InControl a set with no Device assigned reads
			// only InputManager.ActiveDevice.
			foreach (InputDevice device in InputManager.Devices)
			{
				foreach (InputControlType control in controls) v = Math.Max(v, Math.Min(1f, Math.Abs(device.GetValue(control))));
			}
			Value = v;
		}
	}
}
