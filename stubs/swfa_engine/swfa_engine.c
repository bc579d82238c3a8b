/*
 * Stand-in for the game's native battle library (libAiHelper for ARM, the Resources asset
 * "swfa_engine"), which is the maker's binary and cannot be had. It exports every AiHelper_*
 * function that SwfaEngine.ManagedAiHelper calls and does plain work only: it keeps worlds,
 * players and entities in its own (guest) memory, calls the registered create, update, destroy,
 * game-over, logger and resource-request callbacks, advances each started world's elapsed time in
 * Update and ends a world in game over when a team has lost its last entity. There are no battle
 * rules: entities move only when the game moves them, and nothing fights.
 *
 * Built by build.sh for the ABI the engine runs (softfp, Thumb-2, bionic imports).
 */
#include <stdarg.h>
#include <stdbool.h>
#include <stddef.h>

/* bionic's C library, as the engine provides it */
int vsnprintf(char *buf, size_t n, const char *fmt, va_list ap);
void *memcpy(void *d, const void *s, size_t n);
void *memset(void *d, int c, size_t n);
size_t strlen(const char *s);
int strcmp(const char *a, const char *b);
char *strncpy(char *d, const char *s, size_t n);
long lrand48(void);

/* The callbacks' signatures: the game's delegates, with floats in core registers (softfp). */
typedef void (*CreateEntityFn)(int worldId, int parentId, int entityId, int team, int unitId, float x, float y, float z,
                               float dirX, float dirY, float dirZ, long long usn, float skillCoolTime, const void *createData);
typedef void (*UpdateEntityFn)(int worldId, int entityId, int updateState, const void *data, long long usn);
typedef void (*DestroyEntityFn)(int worldId, int entityId);
typedef void (*GameOverFn)(int worldId, const void *gameData, const void *playerData);
typedef void (*RequestResourceFn)(int enumStream, const char *resourceName);
typedef void (*LoggerFn)(int worldId, int logType, const char *data, int dataLen);

enum { LOG_INFO = 1, LOG_ERROR = 2, LOG_WARNING = 3 };
enum { UPDATE_POSITION_3F = 4 };
enum { MAX_WORLDS = 4, MAX_ENTITIES = 256, MAX_PLAYERS = 8, MAX_CARDS = 32, MAX_STREAMS = 64, MAX_LEVELS = 32 };

/* The create callback's 20-byte block: hp, max hp, second hp, max second hp, extra setting. */
struct create_data { float hp, maxHp, secondHp, maxSecondHp; short extra; short pad; };

struct entity {
    bool alive;
    int id, parent, team, unit, flag;
    float pos[3], dir[3];
    long long usn;
    struct create_data data;
};

struct player { long long usn; int team, entity, cost, count; int cards[MAX_CARDS]; };

struct world {
    bool prepared, started, over;
    int level, stage, mode, aiTeam, nextId, entities, players;
    float timeScale, elapsed;
    struct entity entity[MAX_ENTITIES];
    struct player player[MAX_PLAYERS];
};

struct stream { int kind, length; char name[64]; };
struct level { int id, entityLevel, navi, bitmapLength; const void *bitmap; };

static CreateEntityFn onCreate;
static UpdateEntityFn onUpdate;
static DestroyEntityFn onDestroy;
static GameOverFn onGameOver;
static RequestResourceFn onRequest;
static LoggerFn onLogger;

static bool initialized;
static struct world worlds[MAX_WORLDS];
static struct stream streams[MAX_STREAMS];
static int streamCount;
static struct level levels[MAX_LEVELS];
static char line[256];
/* game-over payloads: byte 0 of the game data is the winning team; the player block stays zero */
static unsigned char gameData[100], playerData[896];

static void say(int worldId, int type, const char *fmt, ...)
{
    if (!onLogger) return;
    va_list ap;
    va_start(ap, fmt);
    int n = vsnprintf(line, sizeof line, fmt, ap);
    va_end(ap);
    if (n >= (int)sizeof line) n = sizeof line - 1;
    onLogger(worldId, type, line, n);
}

static struct world *W(int worldId)
{
    if (worldId < 0 || worldId >= MAX_WORLDS || !worlds[worldId].prepared) return NULL;
    return &worlds[worldId];
}

static struct entity *E(struct world *w, int entityId)
{
    if (!w) return NULL;
    for (int i = 0; i < w->entities; i++)
        if (w->entity[i].alive && w->entity[i].id == entityId) return &w->entity[i];
    return NULL;
}

static struct player *P(struct world *w, long long usn, bool add)
{
    if (!w) return NULL;
    for (int i = 0; i < w->players; i++)
        if (w->player[i].usn == usn) return &w->player[i];
    if (!add || w->players == MAX_PLAYERS) return NULL;
    struct player *p = &w->player[w->players++];
    memset(p, 0, sizeof *p);
    p->usn = usn;
    return p;
}

static struct level *L(int id, bool add)
{
    for (int i = 0; i < MAX_LEVELS; i++)
        if (levels[i].id == id + 1) return &levels[i];
    if (!add) return NULL;
    for (int i = 0; i < MAX_LEVELS; i++)
        if (levels[i].id == 0) { memset(&levels[i], 0, sizeof levels[i]); levels[i].id = id + 1; return &levels[i]; }
    return NULL;
}

static void SetCards(struct player *p, int count, const int *cards)
{
    p->count = count < 0 ? 0 : count > MAX_CARDS ? MAX_CARDS : count;
    if (cards) memcpy(p->cards, cards, p->count * sizeof(int));
}

static void Spawn(int worldId, int parentId, int unit, float x, float y, float z, float dx, float dy, float dz,
                  int flag, long long usn, int id)
{
    struct world *w = W(worldId);
    if (!w || w->over) { say(worldId, LOG_ERROR, "CreateEntity: world %d is not running", worldId); return; }
    struct entity *e = NULL;
    for (int i = 0; i < w->entities && !e; i++)
        if (!w->entity[i].alive) e = &w->entity[i];
    if (!e && w->entities < MAX_ENTITIES) e = &w->entity[w->entities++];
    if (!e) { say(worldId, LOG_ERROR, "CreateEntity: world %d is full", worldId); return; }
    if (id <= 0) id = w->nextId;
    if (id >= w->nextId) w->nextId = id + 1;

    /* the game's entity flag is (team << 24) | unit */
    struct player *p = P(w, usn, false);
    memset(e, 0, sizeof *e);
    e->alive = true;
    e->id = id; e->parent = parentId; e->unit = unit & 0xffffff; e->flag = flag; e->usn = usn;
    e->team = (unsigned)unit >> 24;
    e->pos[0] = x; e->pos[1] = y; e->pos[2] = z;
    e->dir[0] = dx; e->dir[1] = dy; e->dir[2] = dz;
    /* the stand-in has no unit tables: every entity starts with the same full health */
    e->data.hp = e->data.maxHp = 100.0f;
    if (p && parentId == 0 && p->entity == 0) p->entity = id;
    if (onCreate) onCreate(worldId, parentId, id, e->team, e->unit, x, y, z, dx, dy, dz, usn, 0.0f, &e->data);
}

static void Remove(int worldId, struct entity *e)
{
    e->alive = false;
    if (onDestroy) onDestroy(worldId, e->id);
}

static int TeamCount(struct world *w, int team)
{
    int n = 0;
    for (int i = 0; i < w->entities; i++)
        if (w->entity[i].alive && w->entity[i].team == team) n++;
    return n;
}

/* A world whose team has lost its last entity is over; the team still standing has won. */
static void CheckOver(int worldId, struct world *w, int team)
{
    if (w->over || TeamCount(w, team) > 0) return;
    int winner = 0;
    for (int i = 0; i < w->entities; i++)
        if (w->entity[i].alive) { winner = w->entity[i].team; break; }
    w->over = true;
    memset(gameData, 0, sizeof gameData);
    gameData[0] = (unsigned char)winner;
    say(worldId, LOG_INFO, "world %d over after %.2f s: team %d has no entities left, team %d wins", worldId,
        (double)w->elapsed, team, winner);
    if (onGameOver) onGameOver(worldId, gameData, playerData);
}

/* ---- set-up ---------------------------------------------------------------------------------- */

void AiHelper_Initialize_Unity(void)
{
    memset(worlds, 0, sizeof worlds);
    memset(streams, 0, sizeof streams);
    memset(levels, 0, sizeof levels);
    streamCount = 0;
    initialized = true;
}

void AiHelper_Destroy(void)
{
    AiHelper_Initialize_Unity();
    initialized = false;
}

void AiHelper_RegisterCreateEntity(CreateEntityFn fn) { onCreate = fn; }
void AiHelper_RegisterUpdateEntity(UpdateEntityFn fn) { onUpdate = fn; }
void AiHelper_RegisterDestroyEntity(DestroyEntityFn fn) { onDestroy = fn; }
void AiHelper_RegisterGameOver(GameOverFn fn) { onGameOver = fn; }
void AiHelper_RegisterRequestResourceStream(RequestResourceFn fn) { onRequest = fn; }
void AiHelper_RegisterGameBridgeLogger(LoggerFn fn) { onLogger = fn; }

/* A table text: kept by kind and name (its length only); an empty text is refused. */
bool AiHelper_SetResourceStream(const char *str, int kind, const char *name)
{
    if (!name) name = "";
    int length = str ? (int)strlen(str) : 0;
    if (length == 0) { say(0, LOG_WARNING, "stream %d '%s' is empty", kind, name); return false; }
    struct stream *s = NULL;
    for (int i = 0; i < streamCount && !s; i++)
        if (streams[i].kind == kind && strcmp(streams[i].name, name) == 0) s = &streams[i];
    if (!s && streamCount < MAX_STREAMS) s = &streams[streamCount++];
    if (!s) { say(0, LOG_ERROR, "stream %d '%s': too many streams", kind, name); return false; }
    s->kind = kind;
    s->length = length;
    strncpy(s->name, name, sizeof s->name - 1);
    say(0, LOG_INFO, "stream %d '%s': %d bytes", kind, name, length);
    return true;
}

void AiHelper_SetEntityLevel(int level, const char *str)
{
    struct level *l = L(level, true);
    if (l) l->entityLevel = str ? (int)strlen(str) : 0;
}

void AiHelper_DestroyEntityLevel(int level)
{
    struct level *l = L(level, false);
    if (l) l->entityLevel = 0;
}

void AiHelper_SetNaviData(int level, const void *data, int length)
{
    struct level *l = L(level, true);
    if (l) l->navi = data ? length : 0;
}

void AiHelper_DestroyNaviData(int level)
{
    struct level *l = L(level, false);
    if (l) l->navi = 0;
}

/* The bitmap block stays the caller's; it is kept by pointer until destroyed. */
void AiHelper_SetBitmapLevelData(int level, const void *data, int length)
{
    struct level *l = L(level, true);
    if (l) { l->bitmap = data; l->bitmapLength = length; }
}

void AiHelper_DestroyBitmapLevelData(int level)
{
    struct level *l = L(level, false);
    if (l) { l->bitmap = NULL; l->bitmapLength = 0; }
}

/* ---- worlds ---------------------------------------------------------------------------------- */

void AiHelper_PrepareWorld(int worldId, int levelId, int stageId, int redteamLevel, int blueteamLevel, int redteamFaction,
                           int blueteamFaction, int gameMode, int aiTeam, int battlePointMultiple)
{
    if (!initialized) { say(worldId, LOG_ERROR, "PrepareWorld before Initialize_Unity"); return; }
    if (worldId < 0 || worldId >= MAX_WORLDS) { say(worldId, LOG_ERROR, "no world %d", worldId); return; }
    struct world *w = &worlds[worldId];
    memset(w, 0, sizeof *w);
    w->prepared = true;
    w->level = levelId; w->stage = stageId; w->mode = gameMode; w->aiTeam = aiTeam;
    w->nextId = 1;
    w->timeScale = 1.0f;
    say(worldId, LOG_INFO, "world %d prepared: level %d, stage %d, mode %d, teams %d/%d (factions %d/%d), x%d", worldId,
        levelId, stageId, gameMode, redteamLevel, blueteamLevel, redteamFaction, blueteamFaction, battlePointMultiple);
    /* tables kept under a file name (the stage configuration) are asked for again for this world */
    for (int i = 0; i < streamCount; i++)
        if (streams[i].name[0] && onRequest) onRequest(streams[i].kind, streams[i].name);
}

void AiHelper_StartWorld(int worldId, float timeScale)
{
    struct world *w = W(worldId);
    if (!w) { say(worldId, LOG_ERROR, "StartWorld: world %d is not prepared", worldId); return; }
    w->started = true;
    w->timeScale = timeScale;
}

void AiHelper_FinishWorld(int worldId)
{
    struct world *w = W(worldId);
    if (!w) return;
    for (int i = 0; i < w->entities; i++)
        if (w->entity[i].alive) Remove(worldId, &w->entity[i]);
    say(worldId, LOG_INFO, "world %d finished after %.2f s", worldId, (double)w->elapsed);
    w->prepared = w->started = false;
}

void AiHelper_EnableGameStageTransition(int worldId, bool enable) { (void)worldId; (void)enable; }

/* One step: each running world's time advances and every live entity reports its position. */
void AiHelper_Update(float delta)
{
    for (int k = 0; k < MAX_WORLDS; k++)
    {
        struct world *w = &worlds[k];
        if (!w->prepared || !w->started || w->over) continue;
        w->elapsed += delta * w->timeScale;
        for (int i = 0; i < w->entities; i++)
        {
            struct entity *e = &w->entity[i];
            if (e->alive && onUpdate) onUpdate(k, e->id, UPDATE_POSITION_3F, e->pos, e->usn);
        }
    }
}

float AiHelper_ElapsedTime(int worldId)
{
    struct world *w = W(worldId);
    return w ? w->elapsed : 0.0f;
}

int AiHelper_GetSizeOfUpdateEntityMergePacket(int worldId) { (void)worldId; return 0; }

/* ---- players and cards ----------------------------------------------------------------------- */

void AiHelper_ReceiveEntityList(int worldId, long long usn, int slotIndex, int handSlotCount, int unitListCount,
                                const int *unitList, int aiMode, int aiId, int team, int eraSkillId, int trainingIndex,
                                int foilTrainingId, int equipSkillCount, const int *equipSkillList)
{
    struct player *p = P(W(worldId), usn, true);
    if (!p) { say(worldId, LOG_ERROR, "ReceiveEntityList: no room for player %lld", usn); return; }
    p->team = team;
    SetCards(p, unitListCount, unitList);
    say(worldId, LOG_INFO, "player %lld: team %d, slot %d, %d cards (%d in hand), ai %d/%d", usn, team, slotIndex, p->count,
        handSlotCount, aiMode, aiId);
    (void)eraSkillId; (void)trainingIndex; (void)foilTrainingId; (void)equipSkillCount; (void)equipSkillList;
}

void AiHelper_GetUnitEntityList(int worldId, long long usn, int *unitList)
{
    struct player *p = P(W(worldId), usn, false);
    if (p && unitList) memcpy(unitList, p->cards, p->count * sizeof(int));
}

void AiHelper_ResetEntityList(int worldId, long long usn, int handSlotCount, int unitListCount, const int *unitList,
                              bool shuffle)
{
    struct player *p = P(W(worldId), usn, false);
    if (!p) return;
    SetCards(p, unitListCount, unitList);
    if (shuffle)
        for (int i = p->count - 1; i > 0; i--)
        {
            int j = (int)(lrand48() % (i + 1)), t = p->cards[i];
            p->cards[i] = p->cards[j];
            p->cards[j] = t;
        }
    (void)handSlotCount;
}

void AiHelper_ReplaceCard(int worldId, int playerId, int slotIndex, int unitId)
{
    struct world *w = W(worldId);
    for (int i = 0; w && i < w->players; i++)
        if (w->player[i].entity == playerId && slotIndex >= 0 && slotIndex < w->player[i].count)
            w->player[i].cards[slotIndex] = unitId;
}

static struct player *ByEntity(struct world *w, int entityId)
{
    for (int i = 0; w && i < w->players; i++)
        if (w->player[i].entity == entityId) return &w->player[i];
    return NULL;
}

void AiHelper_AddCostUp(int worldId, int playerEntityId, int addBattlePoint)
{
    struct player *p = ByEntity(W(worldId), playerEntityId);
    if (p) p->cost += addBattlePoint;
}

void AiHelper_SetCost(int worldId, int playerEntityId, int battlePoint)
{
    struct player *p = ByEntity(W(worldId), playerEntityId);
    if (p) p->cost = battlePoint;
}

/* AI switches: the stand-in has no AI, so these are accepted and left alone. */
void AiHelper_ActivateAiLeader(int worldId, long long usn, bool onoff, int functionType)
{ (void)worldId; (void)usn; (void)onoff; (void)functionType; }
void AiHelper_ActivateAiLeader_LevelofDifficulty(int worldId, long long usn, bool onoff, int functionType, int difficulty)
{ (void)worldId; (void)usn; (void)onoff; (void)functionType; (void)difficulty; }
void AiHelper_ActivateAiCard(int worldId, long long usn, bool onoff) { (void)worldId; (void)usn; (void)onoff; }
void AiHelper_ActivatePlayerAiCard(int worldId, long long usn, bool onoff) { (void)worldId; (void)usn; (void)onoff; }
void AiHelper_ActivatePlayerAiControl(int worldId, long long usn, bool onoff) { (void)worldId; (void)usn; (void)onoff; }
void AiHelper_ActiveTempLeaderAiId(int worldId, int entityId, int aiId) { (void)worldId; (void)entityId; (void)aiId; }
void AiHelper_SetAimodeFlag(int worldId, int entityId, int aimodeFlag, bool deadEntityAlsoTarget)
{ (void)worldId; (void)entityId; (void)aimodeFlag; (void)deadEntityAlsoTarget; }
void AiHelper_SquadFormation(int worldId, int leaderId, int doFormation) { (void)worldId; (void)leaderId; (void)doFormation; }
void AiHelper_SkillCastMode(int worldId, int casterId, int mode) { (void)worldId; (void)casterId; (void)mode; }
void AiHelper_InHouseTest_SetPlayerAttackSimulationMode(int worldId, int redMode, int blueMode)
{ (void)worldId; (void)redMode; (void)blueMode; }
void AiHelper_InHouseTest_SetEntityDamageSimulationMode(int worldId, int entityTypeId, float damage)
{ (void)worldId; (void)entityTypeId; (void)damage; }
void AiHelper_InHouseTest_SetDebugBehaviorTree(int worldId, int entityId, bool debugBT) { (void)worldId; (void)entityId; (void)debugBT; }
void AiHelper_InHouseTest_SetDebugCardBehaviorTree(int worldId, int entityId, bool debugBT)
{ (void)worldId; (void)entityId; (void)debugBT; }
void AiHelper_InHouseTest_SetLeaderAI(int worldId, int entityId, bool leaderAI) { (void)worldId; (void)entityId; (void)leaderAI; }
void AiHelper_InHouseTest_SetBattlePointMultiple(int worldId, int entityId, int multiple)
{ (void)worldId; (void)entityId; (void)multiple; }
void AiHelper_InHouseTest_SetEnableCooltime(int worldId, bool enable) { (void)worldId; (void)enable; }

/* ---- entities -------------------------------------------------------------------------------- */

void AiHelper_CreateEntity(int worldId, int parentId, int entityFlag, float x, float y, float z, float dirX, float dirY,
                           float dirZ, long long usn)
{
    Spawn(worldId, parentId, entityFlag, x, y, z, dirX, dirY, dirZ, 0, usn, 0);
}

void AiHelper_CreateEntity_Fixed(int worldId, int parentId, int entityFlag, float x, float y, float z, float dirX,
                                 float dirY, float dirZ, int aiFlag, long long usn)
{
    Spawn(worldId, parentId, entityFlag, x, y, z, dirX, dirY, dirZ, aiFlag, usn, 0);
}

void AiHelper_CreateEntityWithEntityId(int worldId, int parentId, int entityFlag, float x, float y, float z, float dirX,
                                       float dirY, float dirZ, long long usn, int entityId)
{
    Spawn(worldId, parentId, entityFlag, x, y, z, dirX, dirY, dirZ, 0, usn, entityId);
}

void AiHelper_SetPositionEntity(int worldId, int entityId, float x, float y, float z)
{
    struct entity *e = E(W(worldId), entityId);
    if (e) { e->pos[0] = x; e->pos[1] = y; e->pos[2] = z; }
}

void AiHelper_DeltaMoveEntity(int worldId, int entityId, float x, float y, float z)
{
    struct entity *e = E(W(worldId), entityId);
    if (e) { e->pos[0] += x; e->pos[1] += y; e->pos[2] += z; }
}

/* There are no paths: the entity is put at the place it is sent to. */
void AiHelper_GoPositionEntity(int worldId, int entityId, int skillId, float x, float y, float z, int smartArea)
{
    AiHelper_SetPositionEntity(worldId, entityId, x, y, z);
    (void)skillId; (void)smartArea;
}

/* Orders and state updates from the game carry battle rules; the stand-in has none. */
void AiHelper_UpdateEntity(int worldId, int entityId, int updateKind, const void *data)
{ (void)worldId; (void)entityId; (void)updateKind; (void)data; }

void AiHelper_AttackToTarget(int worldId, int attackerId, int defenderId, int skillId)
{ (void)worldId; (void)attackerId; (void)defenderId; (void)skillId; }
void AiHelper_UseSkill(int worldId, int skillId, int casterId, int targetId) { (void)worldId; (void)skillId; (void)casterId; (void)targetId; }
void AiHelper_UsePositionSkill(int worldId, int skillId, int casterId, float x, float y, float z, int isAutoPosition)
{ (void)worldId; (void)skillId; (void)casterId; (void)x; (void)y; (void)z; (void)isAutoPosition; }

bool AiHelper_CheckMovableBitmap(int worldId, int entityId, float x, float y, float z)
{
    /* no walkability rules: anywhere is movable for an entity that exists */
    (void)x; (void)y; (void)z;
    return E(W(worldId), entityId) != NULL;
}

bool AiHelper_ReviveEntity(int worldId, int entityId) { return E(W(worldId), entityId) != NULL; }
bool AiHelper_WakeupEntity(int worldId, int entityId) { return E(W(worldId), entityId) != NULL; }
bool AiHelper_FinishSkillEntity(int worldId, int entityId, int skillId) { (void)skillId; return E(W(worldId), entityId) != NULL; }
bool AiHelper_CancelAbilityEntity(int worldId, int entityId, int abilityId) { (void)abilityId; return E(W(worldId), entityId) != NULL; }

/* Removes the team's live entities of that unit; a team left with none ends the world. */
bool AiHelper_ForceRemoveEntity(int worldId, int team, int entityType)
{
    struct world *w = W(worldId);
    if (!w) return false;
    bool removed = false;
    for (int i = 0; i < w->entities; i++)
    {
        struct entity *e = &w->entity[i];
        if (e->alive && e->team == team && e->unit == entityType) { Remove(worldId, e); removed = true; }
    }
    if (removed) CheckOver(worldId, w, team);
    return removed;
}
