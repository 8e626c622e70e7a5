using System;

using SelveVia.Dto;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using Xamarin.Forms;

namespace SelveVia.Views
{
    #region SealOnOffOpenDisplay
    /// <summary>
    /// Seal on off open display.
    /// </summary>
    public class SealOnOffOpenDisplay : StackLayout
    {
        #region Fields
        /// <summary>
        /// The seal type label.
        /// </summary>
        StyledLabel sealTypeLabel;

        /// <summary>
        /// The first label.
        /// </summary>
        Label firstLabel;

        /// <summary>
        /// The second label.
        /// </summary>
        Label secondLabel;

        /// <summary>
        /// The third label.
        /// </summary>
        Label thirdLabel;

        /// <summary>
        /// The user role.
        /// </summary>
        UserRole UserRole;

        /// <summary>
        /// The type of the valve.
        /// </summary>
        ValveTypes valveType;

        /// <summary>
        /// The on value.
        /// </summary>
        string onValue;

        /// <summary>
        /// The off value.
        /// </summary>
        string offValue;

        /// <summary>
        /// The reopen value.
        /// </summary>
        string reopenValue;
        #endregion

        #region Events
        /// <summary>
        /// Occurs when clicked.
        /// </summary>
        public event Func<System.Threading.Tasks.Task> Clicked;
        #endregion

        #region Bindable Properties
        /// <summary>
        /// The is seal reopen visible property.
        /// </summary>
        public static readonly BindableProperty IsSealReopenVisibleProperty = 
            BindableProperty.Create(nameof(IsSealReopenVisible), typeof(bool), typeof(SealOnOffOpenDisplay), false, BindingMode.OneWay);

        /// <summary>
        /// The is first row visible property.
        /// </summary>
        public static readonly BindableProperty IsFirstRowVisibleProperty = 
            BindableProperty.Create(nameof(IsFirstRowVisible), typeof(bool), typeof(SealOnOffOpenDisplay), true, BindingMode.OneWay);

        /// <summary>
        /// The is second row visible property.
        /// </summary>
        public static readonly BindableProperty IsSecondRowVisibleProperty = 
            BindableProperty.Create(nameof(IsSecondRowVisible), typeof(bool), typeof(SealOnOffOpenDisplay), true, BindingMode.OneWay);
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether this instance is seal reopen visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is seal reopen visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSealReopenVisible
        {
            get
            {
                return (bool)this.GetValue(IsSealReopenVisibleProperty);
            }
            set
            {
                this.SetValue(IsSealReopenVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is first row visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is first row visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsFirstRowVisible
        {
            get
            {
                return (bool)this.GetValue(IsFirstRowVisibleProperty);
            }
            set
            {
                this.SetValue(IsFirstRowVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is second row visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is second row visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSecondRowVisible
        {
            get
            {
                return (bool)this.GetValue(IsSecondRowVisibleProperty);
            }
            set
            {
                this.SetValue(IsSecondRowVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the valve type.
        /// </summary>
        /// <value>The name of the valve type.</value>
        public string ValveTypeName
        {
            get { return sealTypeLabel.Text; }
            set { sealTypeLabel.Text = value; }
        }

        /// <summary>
        /// Gets or sets the type of the valve.
        /// </summary>
        /// <value>The type of the valve.</value>
        public ValveTypes ValveType
        {
            get
            {
                return this.valveType;
            }
            set
            {
                this.valveType = value;
                // UserRole is fixed by the constructor, so the friendly name always reflects the
                // role given at creation.
                this.ValveTypeName = valveType.GetFriendlyName(this.UserRole);
                // Automation ids come from the friendly name. Two displays with the same valve
                // type and role get identical ids.
                this.firstLabel.AutomationId = this.ValveTypeName + "_FirstLabel";
                this.secondLabel.AutomationId = this.ValveTypeName + "_SecondLabel";
                this.thirdLabel.AutomationId = this.ValveTypeName + "_ThirdLabel";
            }
        }


        /// <summary>
        /// Gets or sets the on value.
        /// </summary>
        /// <value>The on value.</value>
        public string OnValue
        {
            get
            { 
                return this.onValue;
            }
            set
            {
				this.onValue = value;

                // The label text is rebuilt only here. Changing the format key elsewhere has no
                // effect until OnValue is set again.
                this.secondLabel.Text = Strings.Format("T_SealOnWithValue_HeightSealsFlow", this.onValue);


            }
        }

        /// <summary>
        /// Gets or sets the off value.
        /// </summary>
        /// <value>The off value.</value>
        public string OffValue
        {
            get
            { 
                return this.offValue; 
            }
            set
            {
                this.offValue = value;

                this.firstLabel.Text = Strings.Format(this.OffValveLabelText, this.offValue);
            }
        }

        /// <summary>
        /// Gets the off valve label text.
        /// </summary>
        /// <value>The off valve label text.</value>
        private string OffValveLabelText
        {
            get
            {
                var name = "T_SealOffWithValue_HeightSealsFlow";
                // The key is chosen from UserRole, valveType and IsIxleRia. Only the OffValue
                // setter reads it, so set ValveType and IsIxleRia before OffValue or the first
                // label keeps stale text.
                if(UserRole == UserRole.Supplier && this.valveType != ValveTypes.Sales)
                {
                    name = "T_SealExistingWithValue_HeightSealsFlow";
                }
                else if(valveType == ValveTypes.Drain && this.IsIxleRia )
                {
                    name = "T_SealNumberSign_HeightSealsFlow";
                }
                return name;
            }
        }

        /// <summary>
        /// Gets or sets the reopen value.
        /// </summary>
        /// <value>The reopen value.</value>
        public string ReopenValue
        {
            get
            { 
                return this.reopenValue; 
            }
            set
            {
                this.reopenValue = value;

                this.thirdLabel.Text = Strings.Format("T_SealReOpenWithValue_HeightSealsFlow", this.reopenValue);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ixleria.
        /// </summary>
        /// <value><c>true</c> if this instance is ixleria; otherwise, <c>false</c>.</value>
        public bool IsIxleRia
        {
            get;
            set;
        }

        /// <summary>
        /// Offs the seal missing.
        /// </summary>
        /// <value><c>true</c> if off seal missing; otherwise, <c>false</c>.</value>
        public bool OffSealMissing
        {
            set
            {
                // All three labels start red. They turn black only when the matching *SealMissing
                // property is set to false.
                if (value)
                {
                    this.firstLabel.TextColor = Color.Red;
                }
                else
                {
                    this.firstLabel.TextColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// Ons the seal missing.
        /// </summary>
        /// <value><c>true</c> if on seal missing; otherwise, <c>false</c>.</value>
        public bool OnSealMissing
        {
            set
            {
                if (value)
                {
                    this.secondLabel.TextColor = Color.Red;
                }
                else
                {
                    this.secondLabel.TextColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// Reopens the seal missing.
        /// </summary>
        /// <value><c>true</c> if reopen seal missing; otherwise, <c>false</c>.</value>
        public bool ReopenSealMissing
        {
            set
            {
                if (value)
                {
                    this.thirdLabel.TextColor = Color.Red;
                }
                else
                {
                    this.thirdLabel.TextColor = Color.Black;
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SelveVia.Views.SealOnOffOpenDisplay"/> class.
        /// </summary>
        /// <param name="userRole">User role.</param>
        public SealOnOffOpenDisplay(UserRole userRole = UserRole.NotSpecified)
        {
            
            // The fixed width of 130 keeps each label on one line; TailTruncation cuts longer text
            // instead of wrapping it.
            this.WidthRequest = 130;
            this.Spacing = 0;

            this.UserRole = userRole;

            this.sealTypeLabel = new StyledLabel();
            this.sealTypeLabel.Text = Strings.Get("T_SetValveType_HeightSealsFlow");
            this.sealTypeLabel.FontAttributes = FontAttributes.Bold;
            this.sealTypeLabel.HorizontalOptions = LayoutOptions.Start;
            this.sealTypeLabel.HorizontalTextAlignment = TextAlignment.Start;

            this.Children.Add(this.sealTypeLabel);

            
            var stack = new StackLayout();
            stack.Spacing = 0;
            stack.BackgroundColor = Color.White;
            // Makes taps on the inner labels fall through to the tap recognizer on this outer
            // layout.
            stack.InputTransparent = true;
            stack.HeightRequest = 40;
            stack.Margin = new Thickness(1);
            stack.VerticalOptions = LayoutOptions.FillAndExpand;

            this.Children.Add(stack);

            // The labels must exist before ValveType, the value setters or SetFontScale run,
            // because all of them dereference the labels.
            this.CreateFirstLabel();
            stack.Children.Add(this.firstLabel);

            this.CreateSecondLabel();
            stack.Children.Add(this.secondLabel);

            this.CreateThirdLabel();
            stack.Children.Add(this.thirdLabel);

            var t = new TapGestureRecognizer();

            var semaphore = new System.Threading.SemaphoreSlim(1, 1);
            // WaitAsync(0) returns false at once while an earlier Clicked task is still running.
            // Repeated taps are dropped, not queued.
            t.Tapped += async (not, used) => 
            {
                if (await semaphore.WaitAsync(0))
                {
                    try
                    {
                        await this.Clicked();
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }
            };
            this.GestureRecognizers.Add(t);

            // This is called last because it sets the size of all four labels, which exist only
            // from here on.
            this.SetFontScale(1.0);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates the first label.
        /// </summary>
        private void CreateFirstLabel()
        {
            this.firstLabel = new Label();
            this.firstLabel.TextColor = Color.Red;
            this.firstLabel.SetBinding(Label.IsVisibleProperty, "IsFirstRowVisible", BindingMode.Default);
            // An explicit BindingContext of this control keeps the IsVisible bindings on these row
            // properties. A BindingContext inherited from a page would otherwise take over.
            this.firstLabel.BindingContext = this;
            this.firstLabel.LineBreakMode = LineBreakMode.TailTruncation;
        }

        /// <summary>
        /// Creates the second label.
        /// </summary>
        private void CreateSecondLabel()
        {
            this.secondLabel = new Label();
            this.secondLabel.TextColor = Color.Red;
            this.secondLabel.SetBinding(Label.IsVisibleProperty, "IsSecondRowVisible", BindingMode.Default);
            this.secondLabel.BindingContext = this;
            this.secondLabel.LineBreakMode = LineBreakMode.TailTruncation;
        }

        /// <summary>
        /// Creates the third label.
        /// </summary>
        private void CreateThirdLabel()
        {
            this.thirdLabel = new Label();
            this.thirdLabel.TextColor = Color.Red;
            this.thirdLabel.SetBinding(Label.IsVisibleProperty, "IsSealReopenVisible", BindingMode.Default);
            this.thirdLabel.BindingContext = this;
            this.thirdLabel.LineBreakMode = LineBreakMode.TailTruncation;
        }
        #endregion

        /// <summary>
        /// Sets the font scale.
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetFontScale(double value)
        {
            // The base size is 12, or 14 on UWP. For example, a scale of 1.5 gives 18, or 21 on
            // UWP.
            var defaultFontSize = 12;
            if (Container.Get<IDevice>().OperatingSystem == "UWP")
            {
                defaultFontSize = 14;
            }

            this.sealTypeLabel.FontSize = value * defaultFontSize;
            this.firstLabel.FontSize = value * defaultFontSize;
            this.secondLabel.FontSize = value * defaultFontSize;
            this.thirdLabel.FontSize = value * defaultFontSize;
        }

        /// <summary>
        /// Sends the clicked.
        /// </summary>
        public async void SendClicked()
        {
            // This calls Clicked directly, without the tap guard, so it can overlap a tap handler
            // that is still awaiting.
            await this.Clicked();
        }
    }
    #endregion
}
