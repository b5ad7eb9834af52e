/*
 * Holds inspector-assigned references for a player selection screen and exposes the ship and
 * difficulty button parents and info texts to other code through read-only properties.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.Events;

public class PlayerSelectView : MonoBehaviour {
	[Header ("Original")]
	[SerializeField] Transform _shipBtnParent;
	[SerializeField] LangText _shipInfo;

	[Header ("Redux")]
	[SerializeField] Transform _shipBtnParentRedux;
	[SerializeField] LangText _shipInfoRedux;
	[SerializeField] Transform _difficultyBtnParentRedux;
	[SerializeField] LangText _difficultyInfoRedux;
	[SerializeField] LangText _difficultyHeaderRedux;

	/// <summary>
	/// Every public accessor returns the Redux-group reference, so callers only ever reach the
	/// Redux ship and difficulty widgets.
	/// </summary>
	public Transform shipBtnParent { get { return _shipBtnParentRedux; } }
	public LangText shipInfo { get { return _shipInfoRedux; } }
	public Transform difficultyBtnParent { get { return _difficultyBtnParentRedux; } }
	public LangText difficultyHeader { get { return _difficultyHeaderRedux; } }
	public LangText difficultyInfo { get { return _difficultyInfoRedux; } }
}
