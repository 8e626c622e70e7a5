/*
 * Keeps WitnessText as an alias that reads and writes Comments.
 */
using System;

namespace SelveVia.Models
{
	public class Witness : CommentModel
	{
		[Obsolete("Use Comments")]
		public string WitnessText
		{
			get => Comments;
			set => Comments = value;
		}
	}
}
