// Stand-in for the renderer bases of Xamarin.Forms.Platform.Android. Headless nothing creates
// renderers on its own; one given an element (SetElement) makes its native view, reports the change
// of element and passes on the element's property changes, keeping the native view enabled as the
// element is.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// SetElement moves the PropertyChanged subscription from the old element to the new one and
    /// then calls OnElementChanged, where each concrete renderer builds its native view once,
    /// through EnsureControl, from the new element's values at that moment. Unlike Xamarin.Forms,
    /// whose renderers keep text, colours and other properties in step with the element, these
    /// renderers pass on later changes of IsEnabled only, so a later Text change, for example,
    /// never reaches the native view.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= HandlePropertyChanged;
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += HandlePropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnElementPropertyChanged(sender, e);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= HandlePropertyChanged;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// Unlike Xamarin.Forms, which also adds the native view to the renderer as its child and
        /// sets it up (focus handling, background and the like), this stub only stores the view and
        /// copies IsEnabled onto it.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            if (Element != null)
            {
                control.Enabled = Element.IsEnabled;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName && Control != null)
            {
                Control.Enabled = Element.IsEnabled;
            }
        }

        /// <summary>Makes the native view for a new element when there is none yet.</summary>
        protected void EnsureControl(ElementChangedEventArgs<TView> e, Func<TNativeView> create)
        {
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(create());
            }
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            EnsureControl(e, () => new global::Android.Widget.Button(Context) { Text = e.NewElement.Text });
            base.OnElementChanged(e);
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            EnsureControl(e, () => new FormsEditText(Context) { Text = e.NewElement.Text });
            base.OnElementChanged(e);
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            EnsureControl(e, () => new FormsEditText(Context) { Text = e.NewElement.Text });
            base.OnElementChanged(e);
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            EnsureControl(e, () => new EditText(Context) { Text = e.NewElement.Date.ToString(e.NewElement.Format) });
            base.OnElementChanged(e);
        }
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        public TimePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            EnsureControl(e, () => new EditText(Context) { Text = DateTime.Today.Add(e.NewElement.Time).ToString(e.NewElement.Format) });
            base.OnElementChanged(e);
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            EnsureControl(e, () => new EditText(Context) { Text = e.NewElement.SelectedItem?.ToString() });
            base.OnElementChanged(e);
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            EnsureControl(e, () => new SearchView(Context));
            base.OnElementChanged(e);
        }
    }

    public class SwitchRenderer : ViewRenderer<Switch, global::Android.Widget.Switch>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            EnsureControl(e, () => new global::Android.Widget.Switch(Context) { Checked = e.NewElement.IsToggled });
            base.OnElementChanged(e);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
        }

        private static int Channel(double value)
        {
            return (int)System.Math.Round(System.Math.Max(0, System.Math.Min(1, value)) * 255);
        }
    }
}
