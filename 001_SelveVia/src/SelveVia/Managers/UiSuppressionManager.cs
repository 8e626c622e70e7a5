using System.Collections.Generic;

namespace SelveVia.Managers
{
    public class UiSuppressionManager
    {
        /// <summary>
        /// Only the setter is private, so callers change the shared list in place.
        /// </summary>
        public List<string> SuppressedUi { get; private set; } = new List<string>();
    }
}
