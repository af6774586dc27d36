/*
 * A four-row zoo exit section. It places the biome's level-end graphics and a gate, registers
 * horizontal lanes, and fills the ground beyond the section. Two trigger blockers on row 2 open
 * the gate through the ZooGateMesh singleton when anything collides with them.
 */
using UnityEngine;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Map;

namespace _WildCity.Procedual.Sections {
	public class ZooEscapeSection : Section {
		[SerializeField]
		private Transform _gatePrefab;

		public override int Length
		{
			get { return 4; }
		}

		protected override void CreateSpecialVisuals() {
			// Level-end graphics are optional, so the biome may not define a level-end section.
			GraphicsSectionBehaviour levelEndSection = CurrentCurve.Biome.LevelendSection;
			if (levelEndSection != null) {
				GraphicsSection graphicsSection = levelEndSection.GraphicsSection;
				EnviormentGraphicsPlacer.PlaceGraphics(graphicsSection, SectionStartPosition, CurrentCurve, true, _genericGraphicsLayout, false);
			}

			// Registers 14 rows from the start. The first 4, inside the section, pass false, and
			// the 10 after it pass true.
			for (int i = 0; i < Length + 10; i++) {
				SectionMapGenerator.RegisterHorizontalLane(LogicalStartPosition + i, i >= Length);
			}
			// Covers the 25 rows after the section with the biome's default ground mesh.
			SpecialVisuals.PlaceLevelFillingTile(LogicalStartPosition + Length, CurrentCurve, 25, CurrentCurve.Biome.DefaultGroundMesh);
			AddGraphicsElement(new Point(0, 1), _gatePrefab, Direction.D0, true);
		}

		/// <summary>
		/// Left empty, so the base OnCreateSection work is not run for this section.
		/// </summary>
		protected internal override void OnCreateSection() {
		}

		protected override void FillGameplayLayout() {
			base.FillGameplayLayout();

			// Places trigger blockers at columns 0 and -1 of row 2.
			for (int x = 0; x < 2; x++) {
				TriggerBlocker triggerBlocker = new TriggerBlocker(DestroyGate);
				AddGameplayElement(new Point(-x, 2), triggerBlocker, true, true);
			}
		}

		private void DestroyGate() {
			// Does nothing when no ZooGateMesh instance exists.
			if (THUtils.Singleton<ZooGateMesh>.Instance) {
				THUtils.Singleton<ZooGateMesh>.Instance.OpenGate();
			}
		}

		/// <summary>
		/// A zoo blocker marked as sidewalk that does not block turtles. Every collision first runs
		/// the callback, then the normal blocker handling decides the result.
		/// </summary>
		private class TriggerBlocker : MapElementBlocker {
			private readonly System.Action _onDestroy;

			public TriggerBlocker(System.Action onDestroy) : base(BiomeType.Zoo, true, false) {
				_onDestroy = onDestroy;
			}

			public override bool CollisionObjectEntered(ICollisionObject other) {
				if(_onDestroy != null) {
					_onDestroy();
				}
				return base.CollisionObjectEntered(other);
			}
		}
	}
}
