// Stand-in for Rewired's control-remapping window (Rewired.UI.ControlMapper.ControlMapper): opens and
// closes, raising its opened and closed events; it draws nothing.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public bool isOpen { get; private set; }
        public event Action ScreenOpenedEvent;
        public event Action ScreenClosedEvent;

        public void Open()
        {
            if (isOpen) return;
            isOpen = true;
            ScreenOpenedEvent?.Invoke();
        }

        public void Close(bool save)
        {
            if (!isOpen) return;
            isOpen = false;
            ScreenClosedEvent?.Invoke();
        }
    }
}
