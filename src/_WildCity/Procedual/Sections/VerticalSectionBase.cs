/*
 * Section base that records, after base creation, where the most recent vertical section ends.
 */
using UnityEngine;

namespace _WildCity.Procedual.Sections {
	public class VerticalSectionBase : RandomLengthSection {
		protected internal override void OnCreateSection() {
			base.OnCreateSection();
			SectionMap.ContinuousParameters.LastVerticalSectionPosition = LogicalStartPosition + Length;
		}
	}
}
