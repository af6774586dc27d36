namespace _WildCity.Map
{
	/// <summary>
	/// Something that occupies tiles of the map and meets the other objects on them (see MapManager.CollisionManualEnter).
	/// </summary>
	public interface ICollisionObject
	{
		CollisionObjectType CollisionObjectType { get; }

		/// <summary>
		/// Another object and this one now share a tile. Returns false when this object has dealt with the meeting
		/// for both (e.g. it destroyed the other one), so the other one is not told about it in turn.
		/// </summary>
		bool CollisionObjectEntered(ICollisionObject other);

		void CollisionObjectLeft(ICollisionObject other);

		void CollisionObjectReachedCenter(ICollisionObject other);

		void CollisionObjectTryLeft(ICollisionObject other);

		void FrontEnteredNewTile(Point point);
	}
}
