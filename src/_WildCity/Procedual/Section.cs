/*
 * Defines the base for procedurally generated street pieces and the placement steps they go
 * through. InitializeSection takes the shared SectionMap.ContinuousParameters, records start
 * position, direction and width, picks or creates a Curve, lets the subclass build itself in
 * OnCreateSection, then advances the shared state by Length for the next section. Fill runs later
 * with the gameplay and graphics layouts: it marks street tiles walkable, runs gameplay modules
 * sorted by priority, then registers graphics, so it needs InitializeSection to have run first.
 * Local points have x across the street centred on zero and y along the section, and
 * GetWorldPosition maps them using the direction. IsCompatible and Probability decide whether and
 * how often a section is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Map;
using _WildCity.Procedual.Sections;
using AdvancedInspector;
using ProceduralToolkit;
using THUtils;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace _WildCity.Procedual
{
    public abstract class Section : ScriptableObject, ISectionPlacement
    {
        [HideInInspector] public static readonly AdvancedInspector.RangeInt SurroundingWidth = new AdvancedInspector.RangeInt(-10, 10);

        #region backed fields

        [AdvancedInspector.Inspect]
        [RangeValue(0f, 5000f)]
        public AdvancedInspector.RangeFloat _setProbabilityCurve = new AdvancedInspector.RangeFloat(500f, 500f);

        /// <summary>
        /// Weight curve sampled by Probability at a difficulty factor between 0 and 1; the default
        /// keys are both 500, so the weight is 500 at any difficulty.
        /// </summary>
        [RangeValue(0f, 5000f)]
        [SerializeField]
        private AnimationCurve _probability = new AnimationCurve(
            new Keyframe(0, 500),
            new Keyframe(1, 500)
            );

        /// <summary>
        /// Percent in 0 to 100, only exposed through a read-only property; Probability does not
        /// read it.
        /// </summary>
        [RangeValue(0f, 100f)]
        [SerializeField]
        private float _appearAtDifficultyPercent;

        [RangeValue(0f, 100f)]
        [SerializeField]
        private float _disappearAtDifficultyPercent = 100;

        /// <summary>
        /// -1 means unset; any other value makes Probability remap the difficulty factor so this
        /// level maps to 0 on the weight curve.
        /// </summary>
        [SerializeField]
        private int _appearAtLevel = -1;

        /// <summary>
        /// -1 means unset; otherwise the level before this one maps to 1 on the weight curve in
        /// Probability.
        /// </summary>
        [SerializeField]
        private int _disappearAtLevel = -1;

        [HideInInspector]
        public float ProbabilityMultiplicator = 1;

        [SerializeField]
        private bool _requiresBlockerFillBefore;

        [SerializeField]
        private bool _requiresBlockerFillAfter;

        [SerializeField]
        private bool _dontUse;

        [SerializeField]
        private bool _codeSection;

        /// <summary>
        /// Read by IsCompatible to reject placements and by InitializeSection to update horizontal
        /// spacing and curve distance.
        /// </summary>
        [SerializeField]
        private SectionRequirements _requirements;

        #endregion

        /// <summary>
        /// Lazily built by GetFreePlayerPath; an empty list is rebuilt whenever Length is greater
        /// than zero.
        /// </summary>
        protected List<Point> _freePlayerPath;

        /// <summary>
        /// Set only in Fill; every method that reads it throws a NullReferenceException if called
        /// before Fill.
        /// </summary>
        protected GameplayLayout _gameplayLayout;

        protected GenericGraphicsLayout _genericGraphicsLayout;

        /// <summary>
        /// Built once on first call to GetStreetTiles using the width at that moment, so it must
        /// not be requested before InitializeSection has set the width.
        /// </summary>
        protected List<StreetTileInformation> _streetTilesCached;

        /// <summary>
        /// Raw width from the shared parameters or the chosen curve; the StreetWidth property
        /// replaces it with CustomStreetWidth when that is positive.
        /// </summary>
        protected int _streetWidth;

        private List<int> _horizontalStreetPositions = new List<int>();

        /// <summary>
        /// Allocated on first MarkNonStreetPoint; FillGraphicsLayout registers each point as a
        /// blocked tile.
        /// </summary>
        private List<Point> _nonStreetTileGraphics;

        protected Section()
        {
        }

        public abstract int Length { get; }

        /// <summary>
        /// Subclass hook called from InitializeSection after position, direction, width and curve
        /// are set, and before the shared parameters are advanced by Length.
        /// </summary>
        protected internal abstract void OnCreateSection();

        /// <summary>
        /// Returns one point per column across the whole level width, bounds inclusive, all on
        /// point.Y; point.X is ignored.
        /// </summary>
        public static List<Point> GetLine(Point point)
        {
            var rtn = new List<Point>();

            for (int x = LevelGenerator.TotalLevelWidth.min; x <= LevelGenerator.TotalLevelWidth.max; x++)
            {
                rtn.Add(new Point(x, point.Y));
            }

            return rtn;
        }

        /// <summary>
        /// The range is half-open: width 6 gives x -3 to 2, while odd width 5 gives 5/2 = 2 and so
        /// only x -2 to 1.
        /// </summary>
        public static List<Point> GetPlayAreaLine(Point point, int streetwidth)
        {
            var rtn = new List<Point>();

            for (int x = -streetwidth / 2; x < streetwidth / 2; x++)
            {
                rtn.Add(new Point(x, point.Y));
            }

            return rtn;
        }

        #region properties

        public float AppearAtDifficultyPercent
        {
            get { return _appearAtDifficultyPercent; }
        }

        public bool CodeSection
        {
            get { return _codeSection; }
        }

        public virtual int CustomStreetWidth
        {
            get { return 0; }
        }

        public float DisappearAtDifficultyPercent
        {
            get { return _disappearAtDifficultyPercent; }
        }

        public bool DontUse
        {
            get { return _dontUse; }
        }

        /// <summary>
        /// Generates the path if needed; for an empty path (Length 0) it returns default(Point), so
        /// InitializeSection stores X 0 as the continuation.
        /// </summary>
        public Point LastFreePlayerPathPoint
        {
            get
            {
                var freePlayerPath = GetFreePlayerPath();

                if (freePlayerPath.Count > 0)
                {
                    return freePlayerPath[freePlayerPath.Count - 1];
                }
                return default(Point);
            }
        }

        /// <summary>
        /// Fixed at Length on both ends by default; IsCompatible only uses max, so a subclass with
        /// variable length must report its largest length.
        /// </summary>
        protected virtual AdvancedInspector.RangeInt LengthRange
        {
            get { return new AdvancedInspector.RangeInt(Length, Length); }
        }

        public Section PreviousSection { get; private set; }

        public Section NextSection { get; private set; }

        /// <summary>
        /// Starts from the global difficulty factor and, when either level field is set, rescales
        /// it into the window between those levels before sampling the weight curve. An unset end
        /// keeps its default of 0 or 1.
        /// </summary>
        public float Probability
        {
            get
            {
                float appearAt = 0;
                float disappearAt = 1;
                var hasLevelSettings = false;

                var difficultyFactor = DifficultyManager.DifficultyFactor;

                if (_appearAtLevel != -1)
                {
                    // The float cast avoids integer division; with MaxDifficultyInLevel 10 and
                    // appear level 2 the global curve is sampled at 0.2.
                    appearAt =
                        DifficultySettings.Instance.GlobalDifficultyCurve.Evaluate((float) _appearAtLevel /
                                                                                       DifficultySettings.Instance
                                                                                           .MaxDifficultyInLevel);
                    hasLevelSettings = true;
                }

                if (_disappearAtLevel != -1)
                {
                    // Subtracting one makes the window end at the last level the section still
                    // appears in: disappear level 5 with max 10 samples at 0.4.
                    disappearAt =
                        DifficultySettings.Instance.GlobalDifficultyCurve.Evaluate((float) (_disappearAtLevel - 1) /
                                                                                       DifficultySettings.Instance
                                                                                           .MaxDifficultyInLevel);
                    hasLevelSettings = true;
                }

                if (hasLevelSettings)
                {
                    // if difficulty is equal on both sides we can't map so we simply set it to the middle
                    if (appearAt.Nearly(disappearAt))
                    {
                        // A zero-width window would divide by zero in the remap, so the weight is
                        // taken from the middle of the curve.
                        difficultyFactor = 0.5f;
                    }
                    else
                    {
                        // remap factor to global level difficulty progression
                        difficultyFactor = UnityUtils.Map(DifficultyManager.DifficultyFactor,
                            appearAt,
                            disappearAt,
                            0,
                            1);
                    }
                }

                return _probability.Evaluate(difficultyFactor);
            }
        }

        public virtual Type RequiredSectionAfterType
        {
            get { return null; }
        }

        public virtual Type RequiredSectionBeforeType
        {
            get { return null; }
        }

        public SectionRequirements Requirements
        {
            get { return _requirements; }
        }

        public bool RequiresBlockerFillAfter
        {
            get { return _requiresBlockerFillAfter; }
        }

        public bool RequiresBlockerFillBefore
        {
            get { return _requiresBlockerFillBefore; }
        }

        /// <summary>
        /// Left faces 0 degrees; every other direction gets -90.
        /// </summary>
        public int RotationOffset
        {
            get { return SectionDirection == SectionDirection.Left ? 0 : -90; }
        }

        public int SectionStartPosition
        {
            get { return LogicalStartPosition; }
        }

        /// <summary>
        /// When true, GetFreePlayerPath never adds sidesteps and the path stays in its starting
        /// column.
        /// </summary>
        protected virtual bool StraightPlayerPath
        {
            get { return false; }
        }

        #endregion

        #region mutable properties

        public int AppearAtLevel
        {
            get { return _appearAtLevel; }
            set { _appearAtLevel = value; }
        }

        public virtual Curve CurrentCurve { get; set; }

        public int DisappearAtLevel
        {
            get { return _disappearAtLevel; }
            set { _disappearAtLevel = value; }
        }

        /// <summary>
        /// This, SectionDirection and StartPosition are written only by InitializeSection; their
        /// private setters keep other code from changing them.
        /// </summary>
        public virtual int LogicalStartPosition { get; private set; }

        public virtual SectionDirection SectionDirection { get; private set; }

        public virtual Point StartPosition { get; private set; }

        public Section OriginalSectionAsset { get; set; }

        /// <summary>
        /// A positive CustomStreetWidth always wins over the width taken from the shared
        /// parameters.
        /// </summary>
        public virtual int StreetWidth
        {
            get { return CustomStreetWidth > 0 ? CustomStreetWidth : _streetWidth; }
            private set { _streetWidth = value; }
        }

        #endregion


        [AdvancedInspector.Inspect]
        private void SetProbabilityCurveValues()
        {
        }

        /// <summary>
        /// Builds one or two points per row so consecutive points differ by one step on a single
        /// axis. Each row adds (x, y); with PlayerPathCurvinessPercent chance it also adds (x±1, y)
        /// in the same row, so a sideways move happens before the next row. With half width 4 the
        /// column stays in -4 to 3: at -4 only +1 is allowed, at 3 only -1. Needs CurrentCurve when
        /// Length is positive.
        /// </summary>
        public virtual List<Point> GetFreePlayerPath()
        {
            if (_freePlayerPath == null || (_freePlayerPath.Count == 0 && Length > 0))
            {
                if (Length == 0)
                {
                    _freePlayerPath = new List<Point>();
                    return _freePlayerPath;
                }

                _freePlayerPath = new List<Point>();

                var previousX = 0;
                // Limited by both the street and the biome's default level width, so a wide street
                // still keeps the path inside the biome's play width.
                var halfStreetWidth = Mathf.Min(StreetWidth/2,CurrentCurve.Biome.DefaultLevelWidth/2);
                for (int y = 0; y < Length; y++)
                {
                    if (y == 0)
                    {
                        if (PreviousSection != null)
                        {
                            // Continues from the column the previous section stored in the shared
                            // parameters during its InitializeSection, so the path has no gap at
                            // the joint.
                            previousX = SectionMap.ContinuousParameters.LastPlayerPathPosition;
                        }
                        else
                        {
                            // The integer Random.Range excludes its maximum, so with half width 4
                            // the first column is in -3 to 2, away from both sidewalks.
                            previousX = Random.Range(-halfStreetWidth + 1,halfStreetWidth - 1);
                        }
                    }

                    _freePlayerPath.Add(new Point(previousX,y));

                    if (!StraightPlayerPath)
                    {
                        // Values 0 to 99, so a curviness of 30 gives a 30 percent chance of a
                        // sidestep in each row.
                        var curveChance = Random.Range(0,100);

                        if (curveChance < DifficultyManager.PlayerPathCurvinessPercent)
                        {
                            // allowed steps
                            var directionValues = previousX == -halfStreetWidth ? new int[] {1} : previousX == halfStreetWidth - 1 ? new int[] {-1} : new int[] {1,-1};

                            // random component
                            var next = RandomE.GetRandom(directionValues);
                            _freePlayerPath.Add(new Point(previousX + next,y));

                            previousX += next;
                        }
                    }
                }
            }
            return _freePlayerPath;
        }

        public MapElement GetElementAtPoint(Point point)
        {
            Point worldPosition = GetWorldPosition(point);
            return _gameplayLayout.GetElementAt(worldPosition);
        }

        /// <summary>
        /// The order of steps matters: the subclass hook sees the already chosen curve and width,
        /// and the shared parameters move on only after it has built itself.
        /// </summary>
        public virtual void InitializeSection(Section prev)
        {
            var continuousParameters = SectionMap.ContinuousParameters;

            PreviousSection = prev;
            if (prev != null)
            {
                // Lets the previous section, or its selected inner section for a group, point to
                // this one as NextSection.
                PreviousSection.RegisterNextSection(this);
            }
            StartPosition = continuousParameters.WorldPosition;
            LogicalStartPosition = continuousParameters.LogicalPosition;
            SectionDirection = continuousParameters.Direction;
            _streetWidth = continuousParameters.StreetWidth;

            // create new curve if necessary
            if (!(this is CurveSection) && !(this is BiomeTransitionSection))
            {
                // A width change starts a new curve at this section's start. For example,
                // CustomStreetWidth 6 on a curve of width 8 creates a width-6 curve in the same
                // biome.
                var curveAtLogicalPosition = CurveMap.Instance.GetCurveForLogicalPosition(LogicalStartPosition, false);
                if (curveAtLogicalPosition.Width != StreetWidth)
                {
                    var curve = new Curve(
                        StartPosition,
                        LogicalStartPosition,
                        SectionDirection,
                        StreetWidth,
                        curveAtLogicalPosition.Biome);
                    CurveMap.Instance.AddCurve(curve);
                    CurrentCurve = curve;
                }
                else
                {
                    CurrentCurve = curveAtLogicalPosition;
                }
                // After this, _streetWidth always equals the curve width, including a custom width
                // that opened a new curve.
                _streetWidth = CurrentCurve.Width;
            }

            OnCreateSection();

            if (!(this is CurveSection) && !(this is BiomeTransitionSection))
            {
                // Moves the shared world position to local (0, Length), the first row after this
                // section, mapped through its direction; curve and biome transition sections skip
                // this step.
                continuousParameters.WorldPosition = GetWorldPosition(new Point(0, Length));
            }
            // Reading this property also builds the free path if OnCreateSection did not, and
            // records where the next section's path must start.
            continuousParameters.LastPlayerPathPosition = LastFreePlayerPathPoint.X;
            continuousParameters.LogicalPosition += Length;

            if (Requirements.IsHorizontal)
            {
                // Blocks further horizontal sections until the end of this one plus the biome's
                // minimum gap; IsCompatible checks this position.
                continuousParameters.NextHorizontalSectionPosition = LogicalStartPosition + Length + CurrentCurve.Biome.MinHorizontalSectionDistance;
            }

            // A positive minimum that does not fit before the next curve pushes that curve to
            // Length plus the minimum and sets NoMoreHorizontalLanes. IsCompatible then rejects
            // every section that has a positive minimum distance to a curve.
            if (continuousParameters.DistanceToNextCurve < Requirements.MinDistanceToCurve)
            {
                if (Requirements.MinDistanceToCurve > 0)
                {
                    continuousParameters.DistanceToNextCurve = Length + Requirements.MinDistanceToCurve;
                    continuousParameters.NoMoreHorizontalLanes = true;
                }
            }
        }

        /// <summary>
        /// For a group, the successor is passed on to the selected inner section, recursively, so
        /// the inner sections also learn it.
        /// </summary>
        private void RegisterNextSection(Section nextSection)
        {
            NextSection = nextSection;
            var group = this as GroupSection;
            if (group != null && group.SelectedSection != null) group.SelectedSection.RegisterNextSection(nextSection);
        }

        /// <summary>
        /// The two outermost columns of the half-open width range: width 8 gives -4 and 3.
        /// </summary>
        public List<int> GetSidewalkXCoords()
        {
            return new List<int> {-(StreetWidth/2), (StreetWidth/2) - 1};
        }

        /// <summary>
        /// Lists every column of every row, sidewalks included, in row order. Centre strips fall on
        /// alternate rows counted by absolute logical position, so the pattern continues across
        /// sections. With LogicalStartPosition 7, rows 1, 3, 5 qualify, and only non-sidewalk
        /// columns -1 to 1.
        /// </summary>
        public virtual List<StreetTileInformation> GetStreetTiles()
        {
            if (_streetTilesCached == null)
            {
                var streetWidth = StreetWidth;
                _streetTilesCached = new List<StreetTileInformation>(Length*streetWidth);

                for (int y = 0; y < Length; y++)
                {
                    for (int x = -streetWidth/2; x < streetWidth/2; x++)
                    {
                        var tileInformation = new StreetTileInformation(IsLocalXPositionSidewalk(x), new Point(x,y));

                        // if street lane
                        if (!IsLocalXPositionSidewalk(x))
                        {
                            var add = (y + LogicalStartPosition)%2 == 0;

                            var smallCenterOk = x < 2 && x > -2;

                            tileInformation.HasCenterStrip = add && smallCenterOk;
                        }

                        _streetTilesCached.Add(tileInformation);
                    }
                }
            }

            return _streetTilesCached;
        }

        /// <summary>
        /// Passes the absolute logical row with the world position so the layout can also key the
        /// element by its distance along the level.
        /// </summary>
        public void AddGameplayElement(Point point, MapElement element, bool addStartDistanceFunction = true, bool addStopDistanceFunction = true)
        {
            Point worldPosition = GetWorldPosition(point);
            _gameplayLayout.AddElement(element, worldPosition,LogicalStartPosition + point.Y, addStartDistanceFunction,addStopDistanceFunction);
        }

        /// <summary>
        /// Left sections turn the angle by -90 degrees; others return it unchanged.
        /// </summary>
        public float ConvertRelativeToAbsoluteDirection(float direction)
        {
            if (SectionDirection == SectionDirection.Left)
            {
                direction -= 90;
            }
            return direction;
        }

        /// <summary>
        /// Does nothing when no element exists at the point, so a collision object on an empty cell
        /// is dropped.
        /// </summary>
        public void AddCollisionObject(Point point, ICollisionObject collisionObject)
        {
            Point worldPosition = GetWorldPosition(point);
            var mapElement = _gameplayLayout.GetElementAt(worldPosition);

            if (mapElement != null)
            {
                mapElement.CollisionObjectEnter(collisionObject);
            }
        }

        /// <summary>
        /// Inverse of GetWorldPosition. For a non-Left section starting at (10, 0), world (15, -2)
        /// gives Start - world = (-5, 2), then (5, 2) after negating X, and (2, 5) after the swap.
        /// </summary>
        public Point GetSectionPosition(Point worldPosition)
        {
            if (SectionDirection == SectionDirection.Left)
            {
                return worldPosition - StartPosition;
            }
            var relPos = StartPosition - worldPosition;
            relPos.X *= -1;
            return new Point(relPos.Y,relPos.X);
        }

        public virtual Point GetWorldPosition(int x, int y)
        {
            return GetWorldPosition(new Point(x, y));
        }

        /// <summary>
        /// Left sections only translate. Other directions run local y along world X and local x
        /// against world Y: local (2, 5) from start (10, 0) becomes (15, -2).
        /// </summary>
        public virtual Point GetWorldPosition(Point position)
        {
            if (SectionDirection == SectionDirection.Left)
            {
                return StartPosition + position;
            }
            position.X *= -1;
            return StartPosition + new Point(position.Y, position.X);
        }

        public bool IsWalkable(Point point)
        {
            Point worldPosition = GetWorldPosition(point);
            return _gameplayLayout.IsWalkable(worldPosition);
        }

        /// <summary>
        /// An empty cell counts as free; otherwise the top element must be walkable and no
        /// collision object may stand on it.
        /// </summary>
        public bool IsFree(Point point)
        {
            Point worldPosition = GetWorldPosition(point);
            var elementAt = _gameplayLayout.GetElementAt(worldPosition);

            if (elementAt == null)
            {
                return true;
            }

            return elementAt.TopMost.IsWalkable && elementAt.CollisionObjectsOnMe.Count == 0;
        }

        /// <summary>
        /// The gameplay layout is filled first so modules can read and change it; graphics come
        /// last so they include the points marked before that step.
        /// </summary>
        public virtual void Fill(GameplayLayout gameplayLayout, GenericGraphicsLayout genericGraphicsLayout)
        {
            _genericGraphicsLayout = genericGraphicsLayout;
            _gameplayLayout = gameplayLayout;
            FillGameplayLayout();
            GenerateModules(this);
            FillGraphicsLayout();
        }

        /// <summary>
        /// Streets of width 2 or less have no sidewalk. Width 8 makes columns -4 and 3 sidewalks;
        /// width 7 makes -3 and 2. Reads _streetWidth directly, not the StreetWidth property.
        /// </summary>
        public virtual bool IsLocalXPositionSidewalk(int localX)
        {
            return (_streetWidth > 2) && (localX <= -(_streetWidth / 2)
                   || (localX >= ((_streetWidth / 2) - 1)));
        }

        /// <summary>
        /// Uses the same half-open column range as GetStreetTiles.
        /// </summary>
        public List<int> GetSidewalkXPositions()
        {
            var rtnValue = new List<int>();
            for (int x = -StreetWidth/2; x < StreetWidth/2; x++)
            {
                if (IsLocalXPositionSidewalk(x))
                {
                    rtnValue.Add(x);
                }
            }

            return rtnValue;
        }

        public List<int> GetStreetXPositions()
        {
            var rtnValue = new List<int>();
            for (int x = -StreetWidth / 2; x < StreetWidth / 2; x++)
            {
                if (!IsLocalXPositionSidewalk(x))
                {
                    rtnValue.Add(x);
                }
            }

            return rtnValue;
        }

        public List<int> GetAllXPositions()
        {
            var rtnValue = new List<int>();
            for (int x = -StreetWidth / 2; x < StreetWidth / 2; x++)
            {
                rtnValue.Add(x);
            }

            return rtnValue;
        }

        public void MarkHorizontalStreetPosition(int yPosition)
        {
            _horizontalStreetPositions.Add(yPosition);
        }

        /// <summary>
        /// Returns false on the first failed check and true only when all pass; a requirement of
        /// zero or false skips its check.
        /// </summary>
        public virtual bool IsCompatible(ContinuousParameters parameters)
        {
            // if we allow no more horizontal lanes and this is a horizontal lane
            if (Requirements.MinDistanceToCurve > 0 && parameters.NoMoreHorizontalLanes)
            {
                return false;
            }

            if (Requirements.MinDistanceToCurve > 0)
            {
                // we require a distance of atleast MinDistancetoCurve + our section size
                if (parameters.DistanceToNextCurve < Requirements.MinDistanceToCurve + LengthRange.max)
                {
                    return false;
                }
            }


            if (Requirements.MinDistanceToCurve > 0)
            {
                if (parameters.DistanceToLastCurve < Requirements.MinDistanceToCurve)
                {
                    return false;
                }
            }

            if (Requirements.MinDistanceToRiver > 0)
            {
                if (parameters.DistanceToRiver < Requirements.MinDistanceToRiver)
                {
                    return false;
                }
            }

            if (Requirements.MinDistanceToVerticalSection > 0)
            {
                if (parameters.DistanceToVerticalSection < Requirements.MinDistanceToVerticalSection)
                {
                    return false;
                }
            }

            if (Requirements.AfterCurveSection && !parameters.LastSectionWasCurve)
            {
                return false;
            }

            if (Requirements.IsHorizontal)
            {
                // A horizontal section is rejected until the logical position reaches the value
                // InitializeSection stored for the next allowed horizontal section.
                if (parameters.NextHorizontalSectionPosition > parameters.LogicalPosition)
                {
                    return false;
                }
            }

            if (Requirements.MinStreetWidth > parameters.StreetWidth)
            {
                return false;
            }

            if (Requirements.PlayerPathNotSidewalk)
            {
                // Rejects the placement when the path would arrive on either sidewalk column of
                // the incoming width, for example -4 or 3 at width 8.
                if (parameters.LastPlayerPathPosition == -parameters.StreetWidth/2 || parameters.LastPlayerPathPosition == (parameters.StreetWidth/2) - 1)
                {
                    return false;
                }
            }

            // The largest possible length must still fit into what is left of the level.
            if (LengthRange.max > parameters.LevelLengthLeft)
            {
                return false;
            }

            return true;
        }

        public override string ToString()
        {
            // Instantiated copies get "(Clone)" appended to their name; removing it gives the
            // asset name.
            return name.Replace("(Clone)", string.Empty);
        }

        /// <summary>
        /// The default null makes GenerateModules return at once.
        /// </summary>
        public virtual List<IGameplayModule> GetUsedModules()
        {
            return null;
        }

        public void MarkNonStreetPoint(Point position)
        {
            if (_nonStreetTileGraphics == null)
            {
                _nonStreetTileGraphics = new List<Point>();
            }

            _nonStreetTileGraphics.Add(position);
        }

        public void AddGraphicsElement(Point point,
            Mesh mesh,
            Direction rotation = Direction.D0,
            bool castShadow = true,
            Vector3 placementOffset = new Vector3())
        {
            Point worldPosition = GetWorldPosition(point);
            // The integer value of rotation is added, and Left sections are turned by a further
            // -90 degrees; placement covers one tile at unit scale.
            int rotationResult = (SectionDirection == SectionDirection.Left ? -90 : 0) +
                                 (int) rotation;

            _genericGraphicsLayout.AddMesh(worldPosition,CurrentCurve, mesh, Point.One, Vector3.one, placementOffset, rotationResult, castShadow);
        }

        public void AddGraphicsElement(Point point, Transform transform, Direction rotation = Direction.D0,
                                       bool castShadow = true)
        {
            Point worldPosition = GetWorldPosition(point);
            int rotationResult = (SectionDirection == SectionDirection.Left ? -90 : 0) + (int) rotation;
            _genericGraphicsLayout.AddPrefab(worldPosition,CurrentCurve, transform, Point.One, Vector3.one, Vector3.zero,
                                   rotationResult, castShadow);
        }

        /// <summary>
        /// All modules are initialised first with the section's local tile positions and its row
        /// offset inside its curve. They are then sorted by ascending Priority and generated in
        /// that order. List.Sort is not stable, so modules with equal priority have no fixed order.
        /// The sort reorders the list that GetUsedModules returned.
        /// </summary>
        protected virtual void GenerateModules(ISectionPlacement sectionPlacement)
        {
            List<IGameplayModule> modules = GetUsedModules();

            if (modules == null || modules.Count == 0)
            {
                return;
            }

            for (int i = 0; i < modules.Count; i++)
            {
                modules[i].Init(GetStreetTiles().Select((s) => s.Position).ToList(),
                                LogicalStartPosition - CurrentCurve.LogicalStartPosition,StreetWidth);
            }
            modules.Sort((a, b) => a.Priority.CompareTo(b.Priority));
            for (int i = 0; i < modules.Count; i++)
            {
                modules[i].Generate(sectionPlacement);
            }
        }

        protected List<IGameplayModule> GameplayModulesToList(params IGameplayModule[] modules)
        {
            List<IGameplayModule> list = new List<IGameplayModule>();
            list.AddRange(modules);
            return list;
        }

        protected virtual void CreateSpecialVisuals()
        {
        }

        /// <summary>
        /// Every street tile, sidewalks included, starts as a walkable element; modules and
        /// subclasses can change this afterwards.
        /// </summary>
        protected virtual void FillGameplayLayout()
        {
            var streetTiles = GetStreetTiles();

            foreach (var streetTileInformation in streetTiles)
            {
                AddGameplayElement(streetTileInformation.Position,new MapElementWalkable());
            }
        }

        /// <summary>
        /// Registers the section's row span with its curve first, then each blocked point relative
        /// to the section start, and calls the subclass visual hook last.
        /// </summary>
        private void FillGraphicsLayout()
        {
            StreetGraphicsManager.Instance.RegisterSection(LogicalStartPosition, Length,CurrentCurve);

            if (_nonStreetTileGraphics != null)
            {
                foreach (var nonStreetTileGraphic in _nonStreetTileGraphics)
                {
                    StreetGraphicsManager.Instance.RegisterBlockedTile(LogicalStartPosition, nonStreetTileGraphic);
                }
            }

            CreateSpecialVisuals();
        }

        #region Nested type: StreetTileInformation

        /// <summary>
        /// HasCenterStrip is left writable so GetStreetTiles can set it after construction; the
        /// other two fields are fixed.
        /// </summary>
        public struct StreetTileInformation
        {
            public readonly bool IsSidewalk;
            public readonly Point Position;
            public bool HasCenterStrip;

            public StreetTileInformation(bool isSidewalk, Point position)
            {
                IsSidewalk = isSidewalk;
                Position = position;
                HasCenterStrip = false;
            }
        }

        #endregion
        /// <summary>
        /// Returns local positions of street tiles whose top element in MapManager's global
        /// gameplay layout is walkable, not the layout passed to Fill.
        /// </summary>
        public List<Point> GetWalkableTiles()
        {
            var walkableTiles = new List<Point>();

            var tiles = GetStreetTiles();
            for (int i = 0; i < tiles.Count; i++)
            {
                var pos = GetWorldPosition(tiles[i].Position);
                if (MapManager.Instance.GameplayLayout.GetElementAt(pos).TopMost.IsWalkable)
                {
                    walkableTiles.Add(tiles[i].Position);
                }
            }

            return walkableTiles;
        }
    }

    /// <summary>
    /// A marker attribute with no members; nothing in this file applies or reads it.
    /// </summary>
    public class CodeOnlyAttribute : Attribute
    {
    }
}
