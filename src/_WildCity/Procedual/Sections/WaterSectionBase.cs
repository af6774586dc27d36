/*
 * Base for water sections. It records where the river ends and where the latest vertical section
 * ends. It has a fixed width of 8 and requires a WaterBlockerFillSection both before and after it.
 */
using UnityEngine;

namespace _WildCity.Procedual.Sections {
	[CodeOnly]
	public class WaterSectionBase : RandomLengthSection {
		protected internal override void OnCreateSection() {
			base.OnCreateSection();
			SectionMap.ContinuousParameters.LastRiverPosition = LogicalStartPosition + Length;
			SectionMap.ContinuousParameters.LastVerticalSectionPosition = LogicalStartPosition + Length;
		}

		public override int CustomStreetWidth
		{
			get
			{
				return 8;
			}
		}

		public override System.Type RequiredSectionBeforeType
		{
			get
			{
				return typeof(WaterBlockerFillSection);
			}
		}

		public override System.Type RequiredSectionAfterType
		{
			get
			{
				return typeof(WaterBlockerFillSection);
			}
		}
	}
}
