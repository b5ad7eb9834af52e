/*
 * Json.NET converter for reading any type assignable to TModel: ReadJson loads the JSON object,
 * asks the injection binder for a TModel instance, and fills it with serializer.Populate, so the
 * binder chooses the concrete class. The binder must be injected before any read. Writing throws,
 * so it works only for deserialization.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

using strange.extensions.injector.api;

public class JsonModelConverter<TModel> : JsonConverter {
    #region Instance

    [Inject]
    public IInjectionBinder injectionBinder { get; set; }

    public JsonModelConverter() {
    }

	public override bool CanConvert(Type objectType) {
        return typeof(TModel).IsAssignableFrom(objectType);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
        JObject jo = JObject.Load(reader);

        TModel model = injectionBinder.GetInstance<TModel>();

        serializer.Populate(jo.CreateReader(), model);

        return model;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
        throw new NotSupportedException();
    }
    #endregion
}
