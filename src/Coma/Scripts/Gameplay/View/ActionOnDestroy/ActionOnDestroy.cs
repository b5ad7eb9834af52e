using strange.extensions.mediation.impl;

// Base of views that act when their object is destroyed or disabled; nothing runs while the game quits or changes level.
public abstract class ActionOnDestroy : View
{
    [Inject(GApp.bQUITTING)]
    public ISetting<bool> _quitting { get; set; }

    bool quitting { get { return _quitting != null && _quitting.val; } }

    protected virtual void DoOnDestroy() { }

    protected virtual void DoOnDisable() { }

    void OnDisable()
    {
        if (!quitting) DoOnDisable();
    }

    protected override void PreDestroy()
    {
        base.PreDestroy();
        if (!quitting) DoOnDestroy();
    }
}
