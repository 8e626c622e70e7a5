// Stand-in for AndroidX.Core (NotificationCompat, ContextCompat) and AndroidX.Fragment
// (FragmentActivity): the notification builder makes a real Android.App.Notification.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            private string bigContentTitle;

            private string bigText;

            public BigTextStyle SetBigContentTitle(string title)
            {
                bigContentTitle = title;
                return this;
            }

            public BigTextStyle BigText(string cs)
            {
                bigText = cs;
                return this;
            }

            internal override void Apply(Notification notification)
            {
                notification.Extras.PutString(Notification.ExtraTitleBig, bigContentTitle);
                notification.Extras.PutString(Notification.ExtraBigText, bigText);
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            private Style style;

            /// <summary>
            /// Ignores the context here, which AndroidX's builder keeps for use in building.
            /// </summary>
            public Builder(Context context)
            {
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.Flags = autoCancel ? notification.Flags | NotificationFlags.AutoCancel : notification.Flags & ~NotificationFlags.AutoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Extras.PutString(Notification.ExtraTitle, title);
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.Icon = icon;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                this.style = style;
                return this;
            }

            public Builder SetCategory(string category)
            {
                notification.Category = category;
                return this;
            }

            public Builder SetChannelId(string channelId)
            {
                notification.ChannelId = channelId;
                return this;
            }

            /// <summary>
            /// Every call here returns the one Notification the builder holds, with the style
            /// written into its extras; AndroidX makes a new Notification on each build.
            /// </summary>
            public Notification Build()
            {
                style?.Apply(notification);
                return notification;
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return context.CheckSelfPermission(permission);
        }
    }
}

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// Empty here, with none of AndroidX's fragment support, such as its fragment manager.
    /// </summary>
    public class FragmentActivity : Activity
    {
    }
}
