/*
 * Carries state between the pages of a seal diagram flow: valve seals and disagreement comments,
 * in lists that start empty and can't be replaced from outside, plus the tank and well.
 */
using System.Collections.Generic;
using SelveVia.Models;

namespace SelveVia.FlowModels {
	public class DiagramSealsFlowModel {
		public List<Seal> ValveSealValues { get; private set; } = new List<Seal>();
		public List<DisagreementCommentModelShared> DisagreementComments { get; private set; } = new List<DisagreementCommentModelShared>();
		public Tank Tank { get; set; }
		public Well Well { get; set; }
	}
}
