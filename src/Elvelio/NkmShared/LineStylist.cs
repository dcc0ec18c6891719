/*
 * Base for line-styling add-ons; it only passes the settings on to LineAddOn.
 */
using System.Collections.Generic;

namespace Elvelio.NkmShared
{
	public class LineStylist : LineAddOn
	{
		public LineStylist(SortedDictionary<string, string> oAutoStyleSettings) : base(oAutoStyleSettings) { }
	}
}
