/*
 * Contract for a platform alert backend: show, dismiss, a dismissal callback, and named events.
 */
using UnityEngine;

namespace PaperPlaneTools
{
    public interface IAlertPlatformAdapter
    {
        void SetOnDismiss(System.Action action);
        void Show(Alert alert);
        void Dismiss();
        void HandleEvent(string name, string value);
    }
}
