/*
 * Picks a random decimal between the two bounds by scaling Random.NextDouble over their
 * difference.
 */
using System;
namespace System
{
	public static class RandomExtensions
	{ 
		public static decimal Next(this Random random, decimal minValue, decimal maxValue)
		{
			// With min 10, max 20 and NextDouble 0.25, the result is 10 + 0.25 × 10 = 12.5.
			// Because NextDouble is below 1, maxValue itself is never returned.
			decimal range = maxValue - minValue;
			decimal val = ((decimal)random.NextDouble() * range);
			return minValue + val;
		}
	}
}
