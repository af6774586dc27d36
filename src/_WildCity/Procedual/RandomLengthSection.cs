/*
 * The base for sections whose length is drawn once at creation, between the easy and hard
 * serialized ranges, through DifficultyManager. LengthRange exposes the range blended for the
 * current difficulty.
 */
using AdvancedInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace _WildCity.Procedual
{
	[CodeOnly]
	public abstract class RandomLengthSection : Section
	{
		protected int _length;

		public override int Length
		{
			get { return _length; }
		}

		[FormerlySerializedAs("LengthRange")]
		[SerializeField]
		[RangeValue(1, 50)]
		protected AdvancedInspector.RangeInt LengthEasy = new AdvancedInspector.RangeInt(1, 5);

		[SerializeField]
		[RangeValue(1, 50)]
		protected AdvancedInspector.RangeInt LengthHard = new AdvancedInspector.RangeInt(1, 5);

		protected override AdvancedInspector.RangeInt LengthRange
		{
			get { return DifficultyManager.GetRange(LengthEasy, LengthHard); }
		}

		protected internal override void OnCreateSection()
		{
			// Until OnCreateSection runs, Length returns 0.
			_length = DifficultyManager.GetRandom(LengthEasy, LengthHard);
		}

	}
}
