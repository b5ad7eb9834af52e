/*
 * Base reader that turns raw input into typed signals for one player. Subclasses must override
 * ReadInputGame and ReadInputUI, since the base versions throw. Those overrides are expected to
 * pass values through the protected helpers. The helpers derive edge states from the current and
 * previous axis values, filter button states, and dispatch on the signal objects. Listeners
 * subscribe to those signal objects through the read-only properties.
 */
using UnityEngine;

public class InputReader : IInputReader
{
	public const string PS4_SUFFIX = "_PS4_";

	public const string PS4_SHARE = "Share";

	/// <summary>
	/// Shared table of the action names used for lookups, one string for each logical action.
	/// </summary>
	public static readonly InputNames INAMES = new InputNames
	{
		DEV_MENU = "DevMenu",
		MENU = "Escape",
		UI_X = "X",
		UI_Y = "Y",
		UI_CONFIRM = "Confirm",
		UI_CANCEL = "Cancel",
		UI_NEXTPAGE = "NextPage",
		UI_PREVPAGE = "PrevPage",
		UI_NEXTFIELD = "NextField",
		MOVE_X = "MoveX",
		MOVE_Y = "MoveY",
		MOVE_Z = "MoveZ",
		PITCH = "Pitch",
		PITCH_M = "PitchM",
		YAW = "Yaw",
		YAW_M = "YawM",
		ROLL = "Roll",
		SWAP_ROLL = "SwapRoll",
		SWAP_VERT = "SwapVertical",
		BOOST = "Boost",
		FIRE_1 = "Fire1",
		FIRE_2 = "Fire2",
		SWITCH_1 = "Switch1",
		SWITCH_2 = "Switch2",
		FIREMODE_1 = "FireMode1",
		NEXTITEM = "NextItem",
		PREVITEM = "PrevItem",
		MAP = "Map",
		HEADLIGHTS = "Headlights",
		INVENTORY = "Inventory",
		USE = "Use",
		ITEM = "Item",
		INV_DROP = "Drop",
		INV_EQUIP = "Equip"
	};

	/// <summary>
	/// Each signal is created once with the reader and exposed read-only, so subscriptions stay
	/// attached to the same object.
	/// </summary>
	private InputSignal _onDevMenu = new InputSignal();

	private InputSignal _onInventory = new InputSignal();

	private InputSignal _onMap = new InputSignal();

	private InputSignal _onMenu = new InputSignal();

	private InputSignalThrust _onThrust = new InputSignalThrust();

	private InputSignalRotate _onRotate = new InputSignalRotate();

	private InputSignal _onBoost = new InputSignal();

	private InputSignal _onFire1 = new InputSignal();

	private InputSignal _onFire2 = new InputSignal();

	private InputSignal _onFire1Hold = new InputSignal();

	private InputSignal _onFire2Hold = new InputSignal();

	private InputSignal _onFire1Click = new InputSignal();

	private InputSignal _onFire2Click = new InputSignal();

	private InputSignal _onSwitch1 = new InputSignal();

	private InputSignal _onSwitch2 = new InputSignal();

	private InputSignal _onFireMode1 = new InputSignal();

	private InputSignal _onNextItem = new InputSignal();

	private InputSignal _onPrevItem = new InputSignal();

	private InputSignalEnd _onEndInputs = new InputSignalEnd();

	private InputSignal _onUse = new InputSignal();

	private InputSignal _onItem = new InputSignal();

	private InputSignal _onHealth = new InputSignal();

	private InputSignal _onQEquip = new InputSignal();

	private InputSignal _onHeadlights = new InputSignal();

	private InputSignal _onDrop = new InputSignal();

	private InputSignalFloat _onUIX = new InputSignalFloat();

	private InputSignalFloat _onUIY = new InputSignalFloat();

	private InputSignal _onUIConfirm = new InputSignal();

	private InputSignal _onUICancel = new InputSignal();

	private InputSignal _onUINextPage = new InputSignal();

	private InputSignal _onUIPrevPage = new InputSignal();

	private InputSignal _onUINextField = new InputSignal();

	public InputSignal onDevMenu
	{
		get
		{
			return _onDevMenu;
		}
	}

	public InputSignal onInventory
	{
		get
		{
			return _onInventory;
		}
	}

	public InputSignal onMap
	{
		get
		{
			return _onMap;
		}
	}

	public InputSignal onMenu
	{
		get
		{
			return _onMenu;
		}
	}

	public InputSignalThrust onThrust
	{
		get
		{
			return _onThrust;
		}
	}

	public InputSignalRotate onRotate
	{
		get
		{
			return _onRotate;
		}
	}

	public InputSignal onBoost
	{
		get
		{
			return _onBoost;
		}
	}

	public InputSignal onFire1
	{
		get
		{
			return _onFire1;
		}
	}

	public InputSignal onFire2
	{
		get
		{
			return _onFire2;
		}
	}

	public InputSignal onFire1Hold
	{
		get
		{
			return _onFire1Hold;
		}
	}

	public InputSignal onFire2Hold
	{
		get
		{
			return _onFire2Hold;
		}
	}

	public InputSignal onFire1Click
	{
		get
		{
			return _onFire1Click;
		}
	}

	public InputSignal onFire2Click
	{
		get
		{
			return _onFire2Click;
		}
	}

	public InputSignal onSwitch1
	{
		get
		{
			return _onSwitch1;
		}
	}

	public InputSignal onSwitch2
	{
		get
		{
			return _onSwitch2;
		}
	}

	public InputSignal onFireMode1
	{
		get
		{
			return _onFireMode1;
		}
	}

	public InputSignal onNextItem
	{
		get
		{
			return _onNextItem;
		}
	}

	public InputSignal onPrevItem
	{
		get
		{
			return _onPrevItem;
		}
	}

	public InputSignalEnd onEndInputs
	{
		get
		{
			return _onEndInputs;
		}
	}

	public InputSignal onUse
	{
		get
		{
			return _onUse;
		}
	}

	public InputSignal onItem
	{
		get
		{
			return _onItem;
		}
	}

	public InputSignal onHealth
	{
		get
		{
			return _onHealth;
		}
	}

	public InputSignal onQEquip
	{
		get
		{
			return _onQEquip;
		}
	}

	public InputSignal onHeadlights
	{
		get
		{
			return _onHeadlights;
		}
	}

	public InputSignal onDrop
	{
		get
		{
			return _onDrop;
		}
	}

	public InputSignalFloat onUIX
	{
		get
		{
			return _onUIX;
		}
	}

	public InputSignalFloat onUIY
	{
		get
		{
			return _onUIY;
		}
	}

	public InputSignal onUIConfirm
	{
		get
		{
			return _onUIConfirm;
		}
	}

	public InputSignal onUICancel
	{
		get
		{
			return _onUICancel;
		}
	}

	public InputSignal onUINextPage
	{
		get
		{
			return _onUINextPage;
		}
	}

	public InputSignal onUIPrevPage
	{
		get
		{
			return _onUIPrevPage;
		}
	}

	public InputSignal onUINextField
	{
		get
		{
			return _onUINextField;
		}
	}

	/// <summary>
	/// Game input is read from the mediator's fixed-update callback.
	/// </summary>
	public virtual void ReadInputGame(float dT, float time, float uTime)
	{
		throw new System.NotImplementedException("Must be overridden");
	}

	/// <summary>
	/// UI input is read from the mediator's per-frame update callback.
	/// </summary>
	public virtual void ReadInputUI(float dT, float time, float uTime)
	{
		throw new System.NotImplementedException("Must be overridden");
	}

	/// <summary>
	/// Splits one axis into a positive and a negative virtual button and sets edge states from the
	/// change since the last read. For example, last 0.5 and current -0.3 gives pos ENDED and neg
	/// STARTED. Last -0.2 and current -0.4 gives pos OFF and neg ON. Both outputs are always
	/// assigned, except when last is NaN.
	/// </summary>
	protected void State(float current, float last, ref InputState pos, ref InputState neg)
	{
		if (last == 0f)
		{
			if (current > 0f)
			{
				pos = InputState.STARTED;
				neg = InputState.OFF;
			}
			else if (current < 0f)
			{
				pos = InputState.OFF;
				neg = InputState.STARTED;
			}
			else
			{
				pos = InputState.OFF;
				neg = InputState.OFF;
			}
		}
		else if (last > 0f)
		{
			if (current > 0f)
			{
				pos = InputState.ON;
				neg = InputState.OFF;
			}
			else if (current < 0f)
			{
				pos = InputState.ENDED;
				neg = InputState.STARTED;
			}
			else
			{
				pos = InputState.ENDED;
				neg = InputState.OFF;
			}
		}
		else
		{
			// Reached only when last is NaN. The states are then left as they were.
			if (!(last < 0f))
			{
				return;
			}
			if (current > 0f)
			{
				pos = InputState.STARTED;
				neg = InputState.ENDED;
			}
			else if (current < 0f)
			{
				pos = InputState.OFF;
				neg = InputState.ON;
			}
			else
			{
				pos = InputState.OFF;
				neg = InputState.ENDED;
			}
		}
	}

	/// <summary>
	/// Forwards every state except OFF, so STARTED, ON and ENDED each dispatch.
	/// </summary>
	protected void ProcessButton(InputState IS, InputSignal signal, float dT)
	{
		InputEvent inputEvent = new InputEvent();
		inputEvent.dT = dT;
		inputEvent.state = IS;
		InputEvent inputEvent2 = inputEvent;
		if (inputEvent2.state != InputState.OFF)
		{
			signal.Dispatch(inputEvent2);
		}
	}

	/// <summary>
	/// Dispatches only on the STARTED edge, once per press.
	/// </summary>
	protected void ProcessButtonDown(InputState IS, InputSignal signal, float dT)
	{
		InputEvent inputEvent = new InputEvent();
		inputEvent.dT = dT;
		inputEvent.state = IS;
		InputEvent inputEvent2 = inputEvent;
		if (inputEvent2.state == InputState.STARTED)
		{
			signal.Dispatch(inputEvent2);
		}
	}

	/// <summary>
	/// Dispatches only on the ENDED edge, once per release.
	/// </summary>
	protected void ProcessButtonUp(InputState IS, InputSignal signal, float dT)
	{
		InputEvent inputEvent = new InputEvent();
		inputEvent.dT = dT;
		inputEvent.state = IS;
		InputEvent inputEvent2 = inputEvent;
		if (inputEvent2.state == InputState.ENDED)
		{
			signal.Dispatch(inputEvent2);
		}
	}

	/// <summary>
	/// UI axes dispatch their value with state ON on every read where the value is nonzero. A zero
	/// value sends nothing.
	/// </summary>
	protected void ProcessUIAxis(float axis, InputSignalFloat onAxis, float dT)
	{
		InputEvent inputEvent = new InputEvent();
		inputEvent.dT = dT;
		inputEvent.state = InputState.ON;
		InputEvent arg = inputEvent;
		if (axis != 0f)
		{
			onAxis.Dispatch(axis, arg);
		}
	}

	/// <summary>
	/// Clamps each axis to the range -1 to 1 before deriving states, so the edge states match what
	/// listeners receive. Because rotation is passed by ref, the caller's copy also holds the
	/// clamped values and the states. The caller must keep this result as the next myLastRotate, or
	/// the edges will repeat or be missed.
	/// </summary>
	protected void ProcessRotation(ref InputRotate rotation, InputRotate myLastRotate, float dT)
	{
		rotation.pitch = Mathf.Clamp(rotation.pitch, -1f, 1f);
		rotation.roll = Mathf.Clamp(rotation.roll, -1f, 1f);
		rotation.yaw = Mathf.Clamp(rotation.yaw, -1f, 1f);
		State(rotation.pitch, myLastRotate.pitch, ref rotation.puState, ref rotation.pdState);
		State(rotation.yaw, myLastRotate.yaw, ref rotation.yrState, ref rotation.ylState);
		State(rotation.roll, myLastRotate.roll, ref rotation.rrState, ref rotation.rlState);
		rotation.dT = dT;
		onRotate.Dispatch(rotation);
	}

	/// <summary>
	/// Works like ProcessRotation for the three thrust axes. x feeds rState/lState, y feeds
	/// uState/dState and z feeds fState/bState, with the positive side listed first.
	/// </summary>
	protected void ProcessThrust(ref InputThrust myThrust, InputThrust myLastThrust, float dT)
	{
		myThrust.x = Mathf.Clamp(myThrust.x, -1f, 1f);
		myThrust.y = Mathf.Clamp(myThrust.y, -1f, 1f);
		myThrust.z = Mathf.Clamp(myThrust.z, -1f, 1f);
		State(myThrust.x, myLastThrust.x, ref myThrust.rState, ref myThrust.lState);
		State(myThrust.y, myLastThrust.y, ref myThrust.uState, ref myThrust.dState);
		State(myThrust.z, myLastThrust.z, ref myThrust.fState, ref myThrust.bState);
		myThrust.dT = dT;
		onThrust.Dispatch(myThrust);
	}

	/// <summary>
	/// Returns the name unchanged.
	/// </summary>
	public string ProcessActionName(string actionName)
	{
		return actionName;
	}
}
