/*
 * Stands for one of several candidate sections chosen at random. IsCompatible filters the
 * candidates against the parameters and has to run before the first pick, because selection draws
 * only from that filtered list, weighted by each candidate's Probability. The pick is an
 * instantiated copy made lazily the first time Length, StreetWidth, the required neighbour types
 * or InitializeSection need it; after that most members simply forward to it.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using System.Linq;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;

namespace _WildCity.Procedual.Sections
{
	public class GroupSection : Section
	{
		[SerializeField]
		private List<Section> _possibleSections = new List<Section>();

		/// <summary>
		/// Written by IsCompatible and read by SelectSection; null until IsCompatible has run.
		/// </summary>
		[SerializeField, HideInInspector]
		private List<Section> _compatibleSections;

        public Section SelectedSection { get; private set; }
        public List<Section> PossibleSections { get { return _possibleSections; } }

	    public override int Length
		{
			get
			{
				if (SelectedSection == null)
				{
					SelectSection();
				}
				return SelectedSection.Length;
			}
		}

		/// <summary>
		/// Unlike Length, this and the other plain forwards never select on demand, so they need a
		/// section already chosen.
		/// </summary>
		public override int LogicalStartPosition
		{
			get { return SelectedSection.LogicalStartPosition; }
		}

		public override void InitializeSection(Section prev)
		{
			if (SelectedSection == null)
			{
				SelectSection();
			}
			SelectedSection.InitializeSection(prev);
		}

		protected internal override void OnCreateSection()
		{
			// Forwards only, so InitializeSection or a lazy getter must already have picked a
			// section.
			SelectedSection.OnCreateSection();
		}

		public override Point StartPosition
		{
			get { return SelectedSection.StartPosition; }
		}

		public override SectionDirection SectionDirection
		{
			get { return SelectedSection.SectionDirection; }
		}

		public override bool IsCompatible(ContinuousParameters parameters)
		{
			// Recomputed on every call, so the latest parameters decide what a later pick may draw
			// from; false when no candidate qualifies.
			_compatibleSections = _possibleSections.Where(s => s.IsCompatible(parameters)).ToList();
			if (_compatibleSections.Count == 0)
			{
				return false;
			}
			return true;
		}

		private void SelectSection()
		{
			var weightes = _compatibleSections.Select(o => o.Probability).ToList();
			// Instantiates a copy of the weighted pick, so state set on the selection lives on
			// that copy rather than on the candidate in the list.
			SelectedSection = Instantiate(RandomE.GetRandom(_compatibleSections, weightes));
		}

		public override Point GetWorldPosition(Point position)
		{
			return SelectedSection.GetWorldPosition(position);
		}

		public override Curve CurrentCurve
		{
			get { return SelectedSection.CurrentCurve; }
			set { SelectedSection.CurrentCurve = value; }
		}

		public override List<Point> GetFreePlayerPath()
		{
			return SelectedSection.GetFreePlayerPath();
		}

		public override Type RequiredSectionBeforeType
		{
			get
			{
				if (SelectedSection == null)
				{
					SelectSection();
				}
				return SelectedSection.RequiredSectionBeforeType;
			}
		}

		public override int StreetWidth
		{
			get
			{
				if (SelectedSection == null)
				{
					SelectSection();
				}
				return SelectedSection.StreetWidth;
			}
		}

		public override Type RequiredSectionAfterType
		{
			get
			{
				if (SelectedSection == null)
				{
					SelectSection();
				}
				return SelectedSection.RequiredSectionAfterType;
			}
		}

		public override void Fill(GameplayLayout gameplayLayout, Procedual.GenericGraphicsLayout genericGraphicsLayout)
		{
			SelectedSection.Fill(gameplayLayout, genericGraphicsLayout);
		}

		public override string ToString()
		{
			// Shows the group name without the "(Clone)" suffix, followed by the chosen section.
			return name.Replace("(Clone)", string.Empty) + " -> " + SelectedSection;
		}
	}
}
