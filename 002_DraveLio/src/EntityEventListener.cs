/*
 * Forwards server entity create, update and destroy events to UnitManager. Every argument is
 * passed on in order except the world id, which is replaced by 0 in all three calls.
 */
using Nettention.Proud;
using UnityEngine;

public class EntityEventListener
{
	public void ListenCreateEntity(int worldId, int parentId, int entitiyId, int entityCount, int entityType, float x, float y, float z, float dir_x, float dir_y, float dir_z, float skillCoolTime, PktEntityCreateData createData)
	{
		UnitManager.ListenCreateEntity(0, parentId, entitiyId, entityCount, entityType, x, y, z, dir_x, dir_y, dir_z, skillCoolTime, createData);
	}

	public void ListenUpdateEntity(int worldId, int entitiyId, int entityType, ByteArray data)
	{
		UnitManager.ListenUpdateEntity(0, entitiyId, entityType, data);
	}

	public void ListenDestroyEntity(int worldId, int entitiyId)
	{
		UnitManager.ListenDestroyEntity(0, entitiyId);
	}
}
