/*
 * Delegate signatures for host callbacks: resource requests, logging, and entity create, update,
 * destroy and game-over notices, each keyed by a world id except resource requests.
 */
using System.Security.Cryptography;


namespace SwfaEngine;

public delegate void RequestResourceFn(int enumStream, string resourceName);

public delegate void LoggerFn(int worldId, int logType, nint data, int dataLen);

/// <summary>
/// Position and direction arrive as separate float triples.
/// </summary>
public delegate void CreateEntityFn(int worldId, int parentId, int entityId, int entityCount, int entityFlag, float x, float y, float z, float dirX, float dirY, float dirZ, long usn, float skillCoolTime, nint createData);

public delegate void UpdateEntityFn(int worldId, int entityId, int updateState, nint data, long usn);

public delegate void DestroyEntityFn(int worldId, int entityId);

public delegate void GameOverFn(int worldId, nint gameData, nint playerData);
