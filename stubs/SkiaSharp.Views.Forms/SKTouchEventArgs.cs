// Stand-in for SkiaSharp.Views.Forms' touch arguments: what a touch did, where (in canvas
// pixels), with what, and whether a handler took it.
using System;

namespace SkiaSharp.Views.Forms
{
    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(SKTouchAction actionType, SKTouchDeviceType deviceType, SKPoint location, bool inContact)
        {
            ActionType = actionType;
            DeviceType = deviceType;
            Location = location;
            InContact = inContact;
        }

        public SKTouchAction ActionType { get; }

        public SKTouchDeviceType DeviceType { get; }

        public SKPoint Location { get; }

        public bool InContact { get; }

        public bool Handled { get; set; }
    }

    public enum SKTouchAction
    {
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited
    }

    public enum SKTouchDeviceType
    {
        Touch,
        Mouse
    }
}
