// Stand-in for Rewired's Control Mapper, the control-rebinding screen that comes with the Rewired input manager prefab:
// it opens, closes and signals; the remapping screen itself is not rebuilt.
using UnityEngine;
using strange.extensions.signal.impl;

namespace TELDANEX
{
    // The control-rebinding screen that comes with the input manager prefab. Menus listen to onToggle to give up
    // input focus while it is open (true) and take it back when it closes (false).
    public class RebindingMenu : MonoBehaviour
    {
        public Signal<bool> onToggle = new Signal<bool>();

        private bool _open;

        public void Open()
        {
            if (_open)
            {
                return;
            }
            _open = true;
            gameObject.SetActive(true);
            onToggle.Dispatch(true);
        }

        void OnDisable()
        {
            if (_open)
            {
                _open = false;
                onToggle.Dispatch(false);
            }
        }
    }
}
