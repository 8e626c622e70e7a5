/*
 * Holds what a seal review shows: the well and tank, with the well's name and the tank's producer
 * id, plus the user role, start or end stage, starting and ending seal lists and comments. It has
 * no validation rules.
 */
using System.Collections.Generic;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class SealReviewViewModel : ViewModel
    {
        public string WellName => Well.Name;

        public string TankNumber => Tank.ProducerId;

        public UserRole UserRole { get; set; }

        public Well Well { get; set; }

        public Tank Tank { get; set; }

        public StartOrEnd StartOrEnd { get; set; }

        public bool AddAnotherButtonIsVisible { get; set; }

        public List<Seal> StartingSeals { get; set; } = new List<Seal>();

        public List<Seal> EndingSeals { get; set; } = new List<Seal>();

        public string Comments { get; set; }

        protected override void AddValidationRules()
        {
        }
    }
}
