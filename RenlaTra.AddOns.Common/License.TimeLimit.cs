#region

using System;
using System.Globalization;

#endregion

namespace RenlaTra.AddOns.Common
{
	public partial class License
	{
		/// <summary>
		///     Turns the licence's TimeLimit text into the date it expires on; a licence with no time
		///     limit never expires. Text that is not a date throws, and Validate logs it.
		/// </summary>
		private void ResolveTimeLimit()
		{
			timeLimitDate = DateTime.MaxValue;
			if (IsTimeLimited)
			{
				timeLimitDate = DateTime.Parse(timeLimit, CultureInfo.InvariantCulture).Date;
			}
		}
	}
}
