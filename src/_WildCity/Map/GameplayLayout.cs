/*
 * Holds a grid of map elements keyed by Point, plus two queues of callbacks tied to distance along
 * the top and bottom edges. When an element is added, it registers its own start and stop
 * callbacks through AddDistanceFunction. TopMoved and BottomMoved fire, in ascending order, every
 * queued callback whose distance the edge has reached, and each one fires only once. Several
 * elements on one cell are stacked: the newest goes on the current TopMost, and IsWalkable reads
 * the TopMost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Procedual;

namespace _WildCity.Map
{
	public class GameplayLayout
	{
		/// <summary>
		/// Holds one entry per occupied cell. Elements stacked on that cell are reached through the
		/// entry's TopMost chain.
		/// </summary>
		readonly Dictionary<Point, MapElement> _map = new Dictionary<Point, MapElement>(20000);

		List<DistanceFunctionHolder> _functionsTop = new List<DistanceFunctionHolder>();
		List<DistanceFunctionHolder> _functionsBottom = new List<DistanceFunctionHolder>();
		/// <summary>
		/// Stores the last position passed to TopMoved. While it is 0, the edge has not moved, so
		/// new callbacks are only queued and not checked at once.
		/// </summary>
		int _currentTopPosition;
		int _currentBottomPosition;


		public void AddDistanceFunction(int distance, Action function, Edge edge)
		{
			if (edge == Edge.Top)
			{
				_functionsTop.Add(new DistanceFunctionHolder(distance, function));
				// The loops in TopMoved and BottomMoved only look at the first entry, so the list
				// must be sorted again after each add.
				_functionsTop.Sort();
				// If the edge has already passed the new distance, the callback fires right away.
				// Example: top at 40, adding a callback at 30 invokes it inside this call.
				if (_currentTopPosition > 0)
					TopMoved(_currentTopPosition);
			}
			else
			{
				_functionsBottom.Add(new DistanceFunctionHolder(distance, function));
				_functionsBottom.Sort();
				if (_currentBottomPosition > 0)
					BottomMoved(_currentBottomPosition);
			}
		}


		public void TopMoved(int newLogicalPosition)
		{
			_currentTopPosition = newLogicalPosition;
			DistanceFunctionHolder currentFunctions = _functionsTop.FirstOrDefault();
			DistanceFunctionHolder previousFunctions = null;
			// Example: queued distances 5, 10 and 20 with the top moved to 12. The callbacks at 5
			// and 10 run and are removed; 20 stays until a later move reaches it.
			while (currentFunctions != null && currentFunctions.Distance <= newLogicalPosition)
			{
				currentFunctions.Function.Invoke();
				_functionsTop.Remove(currentFunctions);
				previousFunctions = currentFunctions;
				currentFunctions = null;
				if (_functionsTop.Count > 0)
					currentFunctions = _functionsTop.FirstOrDefault();
			}
		}


		public void BottomMoved(int newLogicalPosition)
		{
			_currentBottomPosition = newLogicalPosition;
			DistanceFunctionHolder currentFunctions = _functionsBottom.FirstOrDefault();
			// Works the same way as TopMoved, but on the bottom queue and bottom position.
			while (currentFunctions != null && currentFunctions.Distance <= newLogicalPosition)
			{
				currentFunctions.Function.Invoke();
				_functionsBottom.Remove(currentFunctions);
				currentFunctions = null;
				if (_functionsBottom.Count > 0)
					currentFunctions = _functionsBottom.FirstOrDefault();
			}
		}

		public void AddElement(MapElement element, int x, int y, int absoluteLogicalPosition)
		{
			AddElement(element, new Point(x, y), absoluteLogicalPosition, true, true);
		}

		/// <summary>
		/// Positions the element and registers its callbacks, but never puts it into the grid.
		/// GetElementAt and IsWalkable will not see it.
		/// </summary>
		public void AddElementDistanceFunctionsOnly(MapElement element, Point point, int absoluteLogicalPosition, bool addStartDistanceFunction = true, bool addStopDistanceFunction = true)
		{
			element.SetPositions(point, absoluteLogicalPosition);
			element.AddDistanceFunctionCalls(AddDistanceFunction, addStartDistanceFunction, addStopDistanceFunction);
		}


		public void AddElement(MapElement element, Point point, int absoluteLogicalPosition, bool addStartDistanceFunction = true, bool addStopDistanceFunction = true)
		{
			element.SetPositions(point, absoluteLogicalPosition);
			element.AddDistanceFunctionCalls(AddDistanceFunction, addStartDistanceFunction, addStopDistanceFunction);

			// A second element on an occupied cell does not replace the first. It is stacked onto
			// the current top element.
			if (_map.ContainsKey(point))
				_map[point].TopMost.PutOnTop(element);
			else
				_map.Add(point, element);
		}

		public MapElement GetElementAt(Point point)
		{
			MapElement element = null;
			_map.TryGetValue(point, out element);
			return element;
		}

		public bool IsWalkable(Point point, bool ignoreNonWalkables = false, Point? fromPoint = null)
		{
			// Cells with no element count as not walkable.
			if (!_map.ContainsKey(point))
				return false;
			MapElement element = _map[point];

			// In this mode only a topmost blocker with BlockInviPlayer refuses entry. Every other
			// occupied cell counts as walkable, whatever its IsWalkable flag says.
			if (ignoreNonWalkables)
			{
				MapElementBlocker blocker = element.TopMost as MapElementBlocker;
				if (blocker != null && blocker.BlockInviPlayer)
					return false;
				else
					return true;
			}

			object blocked;
			if (fromPoint != null && element.ContainsModifier(MapElementModifier.BlockDirection, out blocked))
			{
				// The BlockDirection modifier stores a Point. Entry is refused when it equals the
				// point the mover comes from.
				Point blockDirection = (Point) blocked;
				if (blockDirection == fromPoint.Value)
					return false;
			}

			return element.TopMost.IsWalkable;
		}

		public Dictionary<Point, MapElement> GetElements()
		{
			// Returns the live dictionary, so changes made by callers change the layout.
			return _map;
		}

		public bool IsEmpty(int x, int y)
		{
			return !_map.ContainsKey(new Point(x, y));
		}
	}
}
