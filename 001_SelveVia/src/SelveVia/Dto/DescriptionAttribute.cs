using System;

namespace SelveVia.Dto
{
    /// <summary>
    /// Description attribute for any target; the default instance has an empty description.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public DescriptionAttribute() : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes the attribute with the supplied values
        /// </summary>
        /// <param name="description">Description</param>
        public DescriptionAttribute(string description)
        {
            DescriptionValue = description;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Readonly description property
        /// </summary>
        public virtual string Description => DescriptionValue;

        protected string DescriptionValue { get; set; }


        #endregion

        #region Public Functions

        /// <summary>
        /// Default instance with an empty description
        /// </summary>
        public static readonly DescriptionAttribute Default = new DescriptionAttribute(); 

        /// <summary>
        /// Checks equality comparison
        /// </summary>
        /// <param name="obj">DescriptionAttribute to comare</param>
        /// <returns>True if equal</returns>
        public override bool Equals(object obj)
        {
            // A reference match ends the check early.
            if (obj == this)
            {
                return true;
            }

            // Non-attribute objects and null compare as unequal. Otherwise equality depends only
            // on Description, which a subclass can override.
            var other = (obj as DescriptionAttribute);
            return (other != null) && other.Description == Description;
        }

        /// <summary>
        /// GetHashCode implementation
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Must match Equals, so the hash comes from Description alone. A null description
            // throws here.
            return Description.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Allows for detailed descriptions to be applied to enum validation values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class DetailedDescriptionAttribute : Attribute
    {

        public string DetailedDescription { get; private set; }

        public DetailedDescriptionAttribute(string description)
        {
            DetailedDescription = description;
        }

    }
}
