/*
 * Ties an injected model and view to a Unity game object and gives it a write-once id. Subclasses
 * are expected to assign that id in RegisterActor, since registration throws if it is still
 * negative afterwards. The model comes from a JSON string, from JSON stored on the view, or from a
 * copy of another model, and each path ends with the PostModelDeserialized hook. SerializeModel
 * sends the model's JSON with the id through a signal. Destruction runs PreDestroy and then
 * UnregisterActor.
 */
using System;
using Newtonsoft.Json;
using strange.extensions.mediation.impl;
using strange.extensions.injector.api;
using UnityEngine;

public class Actor_Mediator<TModel, TView> : Mediator, IActor_Mediator where TModel : IActor_Model where  TView : IActor_View
{
	[Inject]
	public virtual TView view { get; set; }
	
	[Inject]
	public ITime time { get; set; }
	
	[Inject(TypeNameHandling.All)]
	public JsonSerializerSettings _jss { get; set; }
	
	[Inject]
	public virtual TModel model { get; set; }
	
	[Inject]
	public SerializeModelSignal serializeModel {get;set;}
	
	[Inject]
	public IInjectionBinder injectionBinder {get;set;}

	public virtual PlayerID playerID {get;set;}

	private bool _injected = false;
	
	[SerializeField]
	private int _id = -1;

	public int id
	{
		get
		{
			return _id;
		}
		set
		{
			// The id can be assigned once, while it is still negative. A negative value throws
			// ArgumentOutOfRange, and a second assignment, say 5 then 7, throws AccessViolation.
			if (_id < 0)
			{
				if(value >= 0)
				{
					_id = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("ID cannot be negative");
				}
			}
			else
			{
				throw new System.AccessViolationException("ID already assigned");
			}
		}
	}

	private string _actorName = String.Empty;

	public string actorName {
		get {
			// Computed lazily and cached, with the "(Clone)" suffix removed, so "Tree(Clone)"
			// becomes "Tree".
			if (_actorName == String.Empty) {
				_actorName = gameObject.name.Replace ("(Clone)", String.Empty);
			}
			return _actorName;
		}
	}

	public IActor_Model DeserializeModel (string json)
	{
		// Reading uses fresh settings that carry only the converter from the binder, not the
		// injected _jss.
		var settings = new JsonSerializerSettings ();
		settings.Converters.Add (injectionBinder.GetInstance<JsonModelConverter<TModel>> ());

		var model = JsonConvert.DeserializeObject<TModel> (json, settings);

		// Unlike LoadModel, this returns the result without storing it or running
		// PostModelDeserialized.
		return model as IActor_Model;
	}

	public void LoadModel (string JSON)
	{
		var settings = new JsonSerializerSettings ();
		settings.Converters.Add (injectionBinder.GetInstance<JsonModelConverter<TModel>> ());

		this.model = JsonConvert.DeserializeObject<TModel> (JSON, settings);
		PostModelDeserialized ();
	}

	public void CloneModel (IActor_Model m)
	{
		// JSON stored on the view takes precedence over m and is cleared after loading, so it is
		// used only once.
		if (view.json != null && view.json != string.Empty) {
			LoadModel (view.json);
			view.json = null;
		} else {
			this.model = (TModel)m.Copy ();
			PostModelDeserialized ();
		}
	}

	public void SerializeModel (IActorManager manager, SaveMode mode)
	{
		serializeModel.Dispatch (JsonConvert.SerializeObject (model, Formatting.Indented, _jss), this.id, manager, 
			mode);
	}

	protected virtual void Awake ()
	{
	}

	public override void OnRegister ()
	{
		base.OnRegister ();

		// Inactive objects skip registration here, and OnEnable handles them once _injected is
		// set.
		if (gameObject.activeInHierarchy) {
			RegisterActor ();

			if (id < 0) {
				throw new System.Exception ("Actor ID not set");
			}
		}

		_injected = true;
	}

	protected virtual void OnEnable ()
	{
		if (_injected) {
			// Enabling before injection does nothing, and re-enabling after the id is assigned
			// does not register again.
			if (id < 0) {
				RegisterActor ();

				if (id < 0) {
					throw new Exception ("Actor ID not set");
				}
			}
		}
	}

	protected virtual void PostModelDeserialized ()
	{
	}

	protected virtual void RegisterActor ()
	{
	}

	protected virtual void UnregisterActor ()
	{
	}

	protected void OnDestroy ()
	{
		PreDestroy ();
		UnregisterActor ();
	}

	protected virtual void PreDestroy ()
	{
	}

	GameObject IActor_Mediator.gameObject {
		get {
			return base.gameObject;
		}
	}
}
