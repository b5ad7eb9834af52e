using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MediationTests : GameTest
{
    int menus;

    // The input view that the AppView prefab holds under the context.
    Input_View InputView(MainContext context)
    {
        context.injectionBinder.GetInstance<IInputReader>(PlayerID.ONE).onMenu.AddListener(e => menus++);
        return Object.FindObjectOfType<Input_View>();
    }

    // Input_View registers with the context on Awake; Input_Mediator's OnRegister hooks the view's frame tick to player one's reader,
    // before any player has started.
    [Fact]
    public void InputViewGetsItsMediatorWhichReadsPlayerOneEachFrame()
    {
        Input_View view = InputView(Boot());
        Assert.NotNull(view.GetComponent<Input_Mediator>());

        Rewired.ReInput.SetButton(0, InputReader.INAMES.MENU, true);
        Engine.Run(1);

        Assert.Equal(1, menus);
    }

    [Fact]
    public void DestroyedInputViewsMediatorUnhooksFromItOnRemove()
    {
        Input_View view = InputView(Boot());
        Object.Destroy(view.gameObject);
        Engine.Run(1);

        Rewired.ReInput.SetButton(0, InputReader.INAMES.MENU, true);
        view.onUpdate.Dispatch(new UpdateTime { dT = Time.deltaTime });

        Assert.Equal(0, menus);
    }
}
