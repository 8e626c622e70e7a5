namespace SelveVia.Models.CalculationPlans.Specific
{
	public class CalculationPlan1 : CalculationPlan
	{
		public override int Id => 1;
		public CalculationPlan1()
		{
			// Gross is added before net, and the list keeps this order.
			MeterFormulas.Add(new GrossVolumeFormula());
			MeterFormulas.Add(new NetVolumeFormula());
		}
	}
}
