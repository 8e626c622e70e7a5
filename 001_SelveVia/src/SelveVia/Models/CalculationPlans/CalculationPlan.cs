/*
 * Holds the ordered list of meter formulas a plan applies, plus its Id.
 */
using System.Collections.Generic;

namespace SelveVia.Models.CalculationPlans
{
	public abstract class CalculationPlan
	{
		public List<MeterFormula> MeterFormulas { get; private set; } = new List<MeterFormula>();
		public abstract int Id { get; }
	}
}
