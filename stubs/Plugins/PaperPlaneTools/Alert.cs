// Stand-in for PaperPlaneTools' Alert (Rate Box): Show() keeps the alert as Alert.LastShown; Press(label) presses one of its buttons.
using System;

namespace PaperPlaneTools
{
    public class Alert
    {
        public static Alert LastShown { get; private set; }

        private Action _positiveAction;
        private Action _neutralAction;

        public Alert(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }
        public string Message { get; }
        public string PositiveButton { get; private set; }
        public string NeutralButton { get; private set; }
        public bool IsShowing { get; private set; }

        internal static void Reset() => LastShown = null;

        public Alert SetPositiveButton(string label, Action action)
        {
            PositiveButton = label;
            _positiveAction = action;
            return this;
        }

        public Alert SetNeutralButton(string label, Action action)
        {
            NeutralButton = label;
            _neutralAction = action;
            return this;
        }

        public void Show()
        {
            IsShowing = true;
            LastShown = this;
        }

        // Presses the shown alert's button with this label: the alert closes, then the button's action runs
        public void Press(string label)
        {
            if (!IsShowing || label == null) throw new InvalidOperationException($"No button '{label}' on a shown alert");
            Action action;
            if (label == PositiveButton) action = _positiveAction;
            else if (label == NeutralButton) action = _neutralAction;
            else throw new InvalidOperationException($"No button '{label}' on a shown alert");
            IsShowing = false;
            action?.Invoke();
        }
    }
}
