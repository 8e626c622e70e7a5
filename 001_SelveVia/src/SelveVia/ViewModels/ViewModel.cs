/*
 * A base view model that stores property values and raises PropertyChanged, follows declared
 * property dependencies, runs validation rules and clones itself. Values live either in a
 * name-keyed dictionary (Get/Set) or in backing fields (SetProperty). Both paths go through
 * NotifyPropertyChanged, which also re-raises for properties the constructor found marked with
 * DependsOn. Rules are closures keyed by property name, and any non-empty string they return is an
 * error: IsValidForUi checks one property's UI rules, while Validate runs every rule of both sets
 * into a GeneralResponse. Clone copies the values, rebuilds rules through AddValidationRules and
 * drops subscribers.
 */
using SelveVia.ErrorHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SelveVia.ViewModels
{
    /// <summary>
    ///     ViewModel provides a standardized implementmentation
    ///     of <see cref="INotifyPropertyChanged"/> events.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Values written by Set&lt;T&gt;, keyed by the caller's property name. Field-backed
        /// properties using SetProperty never appear here, so GetValue, and the rules fed by it,
        /// see null for them.
        /// </summary>
        private Dictionary<string, object> propertyDictionary = new Dictionary<string, object>();
        /// <summary>
        /// Rules consulted by both IsValidForUi and Validate.
        /// </summary>
        private Dictionary<string, List<Func<object, string>>> Rules = new Dictionary<string, List<Func<object, string>>>();
        /// <summary>
        /// Rules consulted only by Validate, never by IsValidForUi.
        /// </summary>
        private Dictionary<string, List<Func<object, string>>> NoUiRules = new Dictionary<string, List<Func<object, string>>>();

        private string subtitleText;
        private double subtitleFontSize = 18;
        private bool showSubtitleBar;

        /// <summary>
        ///     Validation rules are added here.
        /// </summary>
        protected abstract void AddValidationRules();

        /// <summary>
        /// A name never passed to Set yields default(T), so an int property reads 0 before its
        /// first assignment.
        /// </summary>
        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            T returnValue = default(T);

            if (propertyName != null && propertyDictionary.ContainsKey(propertyName))
            {
                returnValue = (T)propertyDictionary[propertyName];
            }

            return returnValue;
        }

        public object GetValue(string propertyName)
        {
            object returnValue = null;

            if (propertyName != null && propertyDictionary.ContainsKey(propertyName))
            {
                returnValue = propertyDictionary[propertyName];
            }

            return returnValue;
        }

        /// <summary>
        /// On the first write the key is added, but a notification fires only if the value differs
        /// from default(T). For an int property, Set(0) stores silently while Set(5) notifies.
        /// Later writes notify only on a real change. The result reports whether a notification was
        /// raised.
        /// </summary>
        protected bool Set<T>(T propertyValue, [CallerMemberName] string propertyName = null)
        {
            bool shouldNotify = false;

            if (propertyDictionary.ContainsKey(propertyName))
            {
                T value = (T)propertyDictionary[propertyName];

                if (!EqualityComparer<T>.Default.Equals(value, propertyValue))
                {
                    shouldNotify = true;
                    propertyDictionary[propertyName] = propertyValue;
                }
            }
            else
            {
                propertyDictionary.Add(propertyName, propertyValue);
                shouldNotify = !EqualityComparer<T>.Default.Equals(default(T), propertyValue);
            }

            if (shouldNotify)
            {
                NotifyPropertyChanged(propertyName);
            }

            return shouldNotify;
        }

        /// <summary>
        /// Wraps the typed rule so it can sit in the object-keyed rule lists. Rules accumulate, so
        /// registering the same rule twice makes it run twice.
        /// </summary>
        protected void AddRule<T>(string propertyName, Func<T, string> rule)
        {
            Func<object, string> obj = (value) =>
            {
                T valueT;

                // Unboxing a null value to a value type T throws NullReferenceException. It is
                // rethrown with the class, property and target type named. For a reference type T,
                // null passes through to the rule.
                try
                {
                    valueT = (T)value;
                }
                catch (NullReferenceException)
                {
                    throw new InvalidOperationException("Error attempting to cast null " + GetType().Name + "." + propertyName + " value to " + typeof(T).Name);
                }

                return rule(valueT);
            };

            if (!Rules.ContainsKey(propertyName))
            {
                Rules[propertyName] = new List<Func<object, string>>();
            }

            Rules[propertyName].Add(obj);
        }

        /// <summary>
        /// The rule ignores the stored value; propertyName only picks the list it joins, and
        /// therefore which IsValidForUi call evaluates it.
        /// </summary>
        protected void AddRule(string propertyName, Func<string> rule)
        {
            Func<object, string> obj = (value) =>
            {
                return rule.Invoke();
            };

            if (!Rules.ContainsKey(propertyName))
            {
                Rules[propertyName] = new List<Func<object, string>>();
            }

            Rules[propertyName].Add(obj);
        }

        /// <summary>
        /// Same as the parameterless AddRule, but stored apart so only Validate runs it.
        /// </summary>
        protected void AddNoUiRule(string propertyName, Func<string> rule)
        {
            Func<object, string> obj = (value) =>
            {
                return rule.Invoke();
            };

            if (!NoUiRules.ContainsKey(propertyName))
            {
                NoUiRules[propertyName] = new List<Func<object, string>>();
            }

            NoUiRules[propertyName].Add(obj);
        }

        protected void ClearRules()
        {
            // Both sets are emptied; AddValidationRules is what fills them again, as Clone does.
            Rules.Clear();
            NoUiRules.Clear();
        }

        /// <summary>
        ///     Determines if the validation rules have been broken.
        /// </summary>
        /// <returns>True if no validation rules have been broken.</returns>
        public bool IsValidForUi(string propertyName)
        {
            bool returnValue = true;

            // A property with no registered rules counts as valid.
            if (Rules.ContainsKey(propertyName))
            {
                object value = GetValue(propertyName);

                foreach (var ruleFunc in Rules[propertyName])
                {
                    // Stops at the first failing rule, unlike ValidateRules, which runs them all.
                    if (!string.IsNullOrEmpty(ruleFunc(value)))
                    {
                        returnValue = false;
                        break;
                    }
                }
            }

            return returnValue;
        }    

        public string SubtitleText
        {
            get { return subtitleText; }
            set
            {
                // The bar is updated only when the text actually changes, and it is shown exactly
                // when the new text is non-empty.
                if(SetProperty(ref subtitleText, value))
                {
                    if(!string.IsNullOrEmpty(subtitleText))
                    {
                        ShowSubtitleBar = true;
                    }
                    else
                    {
                        ShowSubtitleBar = false;
                    }
                }
            }
        }

        public double SubtitleFontSize
        {
            get { return subtitleFontSize; }
            set { SetProperty(ref subtitleFontSize, value); }
        }

        public bool ShowSubtitleBar
        {
            get { return showSubtitleBar; }
            set { SetProperty(ref showSubtitleBar, value); }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        [Obsolete("Navigation events should be on the pages themselves instead of on the view model")]
        public Action AfterSuccessfulValidation;

        /// <summary>
        /// Maps a parent property name to the names of properties that must be re-notified when it
        /// changes. It is filled once in the constructor.
        /// </summary>
        private Dictionary<string, List<string>> notifyRelationships = new Dictionary<string, List<string>>();

        public ViewModel()
        {
            // Scans the concrete type's properties for DependsOn attributes. For example, a Total
            // property with a DependsOn attribute naming Price produces
            // notifyRelationships["Price"] = ["Total"].
            foreach (var item in this.GetType().GetRuntimeProperties())
            {
                var customAttributes = item.GetCustomAttributes(true);
                                
                var childProperty = item.Name;

                foreach (var attrib in customAttributes)
                {
                    if (attrib is DependsOnAttribute)
                    {
                        var parentProperty = (attrib as DependsOnAttribute).ParentProperty;

                        List<string> childList = null;

                        if (!notifyRelationships.ContainsKey(parentProperty))
                        {
                            childList = new List<string>();
                            notifyRelationships[parentProperty] = childList;
                        }
                        else
                        {
                            childList = notifyRelationships[parentProperty];
                        }

                        childList.Add(childProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the event for the property itself first, then recurses into its dependents. A
        /// chain where C depends on B and B on A therefore fires A, B, C in that order.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            if (notifyRelationships.ContainsKey(propertyName))
            {
                foreach (var childProperty in notifyRelationships[propertyName])
                {
                    NotifyPropertyChanged(childProperty);
                }
            }
        }

        /// <summary>
        /// Field-backed counterpart of Set&lt;T&gt;: an equal value leaves storage untouched,
        /// raises nothing and returns false.
        /// </summary>
        protected bool SetProperty<T>(
            ref T storage,
            T value,
            [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Returns the member name from a lambda such as () =&gt; Name. A body that is not a member
        /// access, such as () =&gt; x + 1, throws ArgumentException.
        /// </summary>
        private string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            MemberExpression body = propertyExpression.Body as MemberExpression;

            if (body == null)
            {
                throw new ArgumentException("Should be a member access lambda expression", "propertyExpression");
            }

            return body.Member.Name;
        }

        /// <summary>
        ///     Validates the values against the rules and returns a response
        ///     that contains information on validation success, as well as
        ///     any error messages validation failures.
        /// </summary>
        /// <returns>
        ///     <para>A valid <see cref="GeneralResponse"/> for no validation errors.</para>
        ///     <para>An invalid <see cref="GeneralResponse"/> for validation errors.</para>
        /// </returns>
        public virtual GeneralResponse Validate()
        {
            // The overload below only ever sets Succeeded to false and appends messages, so this
            // starting value stays as it is when no rule fails.
            GeneralResponse generalResponse = GeneralResponse.SuccessfulResponse;

            this.Validate(generalResponse);

            return generalResponse;
        }

        /// <summary>
        /// UI rules run before non-UI rules, so their messages come first. The caller's response is
        /// added to, never reset, which lets several view models report into one response.
        /// </summary>
        public void Validate(GeneralResponse generalResponse)
        {
            foreach (var propertyKvp in Rules)
            {
                ValidateRules(generalResponse, propertyKvp);
            }

            foreach (var propertyKvp in NoUiRules)
            {
                ValidateRules(generalResponse, propertyKvp);
            }
        }

        private void ValidateRules(GeneralResponse generalResponse, KeyValuePair<string, List<Func<object, string>>> propertyKvp)
        {
            // The value is read once and shared by all of the property's rules.
            object value = GetValue(propertyKvp.Key);
            foreach (var ruleFunc in propertyKvp.Value)
            {
                string err = ruleFunc(value);
                if (!string.IsNullOrEmpty(err))
                {
                    generalResponse.Succeeded = false;

                    // Messages are joined by a blank line: errors "A" then "B" give "A\n\nB". An
                    // empty or whitespace-only message gets no separator before the first error.
                    if (!string.IsNullOrWhiteSpace(generalResponse.Message))
                    {
                        generalResponse.Message += "\n\n";
                    }

                    generalResponse.Message += err;
                }
            }
        }

        /// <summary>
        ///     Makes a copy of the current view model,
        ///     causing all observers to drop.
        ///     
        ///     This will not notify changes on the
        ///     returned object, just on the
        ///     object that was copied.
        /// </summary>
        /// <returns>A copy of the object.</returns>
        public virtual object Clone()
        {
            // MemberwiseClone copies fields shallowly, so the rule dictionaries would otherwise be
            // shared with the original. They are replaced and refilled by the clone's own
            // AddValidationRules. notifyRelationships is not replaced and stays the same
            // dictionary as the original's.
            ViewModel clone = (ViewModel)this.MemberwiseClone();

            clone.Rules = new Dictionary<string, List<Func<object, string>>>();
            clone.NoUiRules = new Dictionary<string, List<Func<object, string>>>();
            clone.ClearRules();
            clone.AddValidationRules();

            // A new dictionary keeps later Set calls on either object from affecting the other,
            // though the stored values themselves are the same references.
            clone.propertyDictionary = new Dictionary<string, object>();
            foreach (var kvp in this.propertyDictionary)
            {
                clone.propertyDictionary[kvp.Key] = kvp.Value;
            }

            // Clears the subscribers the shallow copy carried over, so changes on the clone notify
            // nobody.
            clone.PropertyChanged = null;

            return clone;
        }
    }
}
