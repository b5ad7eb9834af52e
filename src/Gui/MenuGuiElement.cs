/*
 * Base view for one row of a settings menu that binds the row to a setting and shows its value. An
 * AddCallback overload remembers which player the row is for, subscribes to the setting's change
 * event and pushes the current value at once; each change then runs through a Callback overload
 * that turns the value into a string and hands it to SetValue, which subclasses override. The
 * sound hooks and the interactable flag are pushed down to every UIInteractable under the row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.mediation.impl;

public class MenuGuiElement : View {
	private UnityAction	_playBtnClick	= null;
	private UnityAction	_playBtnSelect	= null;
	private PlayerID	_pid;
	private string		_trueValue		= null;
	private string		_falseValue		= null;

	private bool _interactable = true;

	public virtual GameObject	defaultSelection { get { return null; } }
	public virtual UIInteractable	defaultUii	 { get { return null; } }

	/// <summary>
	/// Stores the hook and passes it to this object's and each child's UIInteractable, inactive
	/// ones included; children added later do not receive it.
	/// </summary>
	public UnityAction playBtnClick {
		protected get { return _playBtnClick; }
		set {
			_playBtnClick = value;
			UIInteractable ii = GetComponent<UIInteractable>();
			if (ii != null) {
				ii.playBtnClick = value;
			}
			foreach (UIInteractable i in GetComponentsInChildren<UIInteractable>(true)) {
				i.playBtnClick = value;
			}
		}
	}
	
	public UnityAction playBtnSelect {
		protected get { return _playBtnSelect; }
		set {
			_playBtnSelect = value;
			UIInteractable ii = GetComponent<UIInteractable>();
			if (ii != null) {
				ii.playBtnSelect = value;
			}
			foreach (UIInteractable i in GetComponentsInChildren<UIInteractable>(true)) {
				i.playBtnSelect = value;
			}
		}
	}
	
	/// <summary>
	/// Only UIInteractables present at the moment of setting are updated; later ones keep their own
	/// state.
	/// </summary>
	public bool interactable {
		get { return _interactable; }
		set {
			_interactable = value;
			foreach (UIInteractable i in GetComponentsInChildren<UIInteractable>(true)) {
				i.interactable = _interactable;
			}
		}
	}

	public virtual void SetLabel(string obj, string key, string[] fields = null) { }
	public virtual void SetValue(string obj, string key, string[] fields = null) { }

	public virtual void SetLabel(string key, string[] fields = null) { }
	public virtual void SetValue(string key, string[] fields = null) { }

	/// <summary>
	/// Each call overwrites the stored player and the true/false captions, so one row binds to one
	/// setting; the first display happens here rather than on the next change.
	/// </summary>
	public void AddCallback(ISetting<Dictionary<PlayerID, bool>> setting, PlayerID pid, string t = null, string f = null) {
		_pid = pid;
		setting.onChange.AddListener(Callback);
		_trueValue = t;
		_falseValue = f;
		Callback(setting.val);
	}

	public void AddCallback(ISetting<Dictionary<PlayerID, string>> setting, PlayerID pid) {
		_pid = pid;
		setting.onChange.AddListener(Callback);
		Callback(setting.val);
	}

	public void AddCallback(ISetting<Dictionary<PlayerID, float>> setting, PlayerID pid) {
		_pid = pid;
		setting.onChange.AddListener(Callback);
		Callback(setting.val);
	}

	public void AddCallback<T>(ISetting<Dictionary<PlayerID, T>> setting, PlayerID pid) where T:struct {
		_pid = pid;
		setting.onChange.AddListener(Callback<T>);
		Callback<T>(setting.val);
	}

	public void AddCallback(ISetting<bool> setting, PlayerID pid, string t = null, string f = null) {
		_pid = pid;
		setting.onChange.AddListener(Callback);
		_trueValue = t;
		_falseValue = f;
		Callback(setting.val);
	}

	public void AddCallback(ISetting<string> setting, PlayerID pid) {
		_pid = pid;
		setting.onChange.AddListener(Callback);
		Callback(setting.val);
	}

	public void AddCallback(ISetting<float> setting, PlayerID pid) {
		_pid = pid;
		setting.onChange.AddListener(Callback);
		Callback(setting.val);
	}

	public void AddCallback<T>(ISetting<T> setting, PlayerID pid) where T:struct {
		_pid = pid;
		setting.onChange.AddListener(Callback<T>);
		Callback<T>(setting.val);
	}

	/// <summary>
	/// Falls back to the bool's own ToString when no caption was given, e.g. with t null a true
	/// value shows "True", with t "On" it shows "On".
	/// </summary>
	private string ValString(bool state) {
		if (state) {
			return string.IsNullOrEmpty(_trueValue) ? state.ToString() : _trueValue;
		} else {
			return string.IsNullOrEmpty(_falseValue) ? state.ToString() : _falseValue;
		}
	}

	/// <summary>
	/// Reads only this row's player; a dictionary without that key throws KeyNotFoundException.
	/// </summary>
	private void Callback(Dictionary<PlayerID, bool> val) {
		Callback(ValString(val[_pid]));
	}

	private void Callback(Dictionary<PlayerID, string> val) {
		Callback(val[_pid]);
	}

	private void Callback(Dictionary<PlayerID, float> val) {
		Callback(val[_pid]);
	}

	private void Callback<T>(Dictionary<PlayerID, T> val) where T:struct {
		Callback(val[_pid].ToString());
	}

	private void Callback<T>(T val) where T:struct {
		Callback(val.ToString());
	}

	/// <summary>
	/// Goes straight to SetValue, so overrides of Callback(string) do not run for plain bool
	/// settings.
	/// </summary>
	private void Callback(bool val) {
		SetValue(ValString(val));
	}

	protected virtual void Callback(string val) {
		SetValue(val);
	}

	protected virtual void Callback(float val) {
		SetValue(val.ToString());
	}
}
