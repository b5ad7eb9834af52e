/// <summary>
/// Callback types: DamageCallback (killed defaults false) and parameterless FadeEndCallback.
/// </summary>
public delegate void DamageCallback(DamageEvent damage, bool killed = false);

public delegate void FadeEndCallback();
