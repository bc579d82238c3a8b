/*
 * Holds one entity card's stats in number wrappers and is keyed by CARD_ID. Clone makes a deep
 * copy: each wrapper is rebuilt from its Value, so changing the clone's wrappers leaves the
 * original untouched.
 */
using System;

public class EntityProperty : IProperty<int>, ICloneable
{
	public NmIntImpl CARD_ID;

	public NmFloatImpl CREATE_TIME;

	public NmFloatImpl COLLISION_RANGE;

	public NmIntImpl DEF_TYPE;

	public NmIntImpl DEF_TYPE_SUBTYPE;

	public NmIntImpl MOVE_TYPE;

	public NmIntImpl AI_RESOURCE;

	public NmFloatImpl LV_GROWTH;

	public NmIntImpl LIFE_TIME_TYPE;

	public NmFloatImpl LIFE_TIME;

	public NmFloatImpl LIFE_TIME_GROWTH;

	public NmFloatImpl HP;

	public NmIntImpl BARRIER_TYPE;

	public NmFloatImpl BARRIER;

	public NmFloatImpl UNIT_ATK;

	public NmFloatImpl STRUCTURE_ATK;

	public NmFloatImpl ATK_DELAY;

	public NmFloatImpl MOVE_SPEED;

	public NmFloatImpl DASH_SPEED;

	public NmFloatImpl SIGHT;

	public NmIntImpl MASS;

	public string PREFAB_NAME;

	public NmIntImpl RANGETYPE;

	public NmIntImpl VERSION;

	public int GetKey()
	{
		// The wrapper converts implicitly to the int key.
		return CARD_ID;
	}

	public object Clone()
	{
		return new EntityProperty
		{
			CARD_ID = new NmInt(CARD_ID.Value),
			CREATE_TIME = new NmFloat(CREATE_TIME.Value),
			COLLISION_RANGE = new NmFloat(COLLISION_RANGE.Value),
			DEF_TYPE = new NmInt(DEF_TYPE.Value),
			DEF_TYPE_SUBTYPE = new NmInt(DEF_TYPE_SUBTYPE.Value),
			MOVE_TYPE = new NmInt(MOVE_TYPE.Value),
			AI_RESOURCE = new NmInt(AI_RESOURCE.Value),
			LV_GROWTH = new NmFloat(LV_GROWTH.Value),
			LIFE_TIME_TYPE = new NmInt(LIFE_TIME_TYPE.Value),
			LIFE_TIME = new NmFloat(LIFE_TIME.Value),
			LIFE_TIME_GROWTH = new NmFloat(LIFE_TIME_GROWTH.Value),
			HP = new NmFloat(HP.Value),
			BARRIER_TYPE = new NmInt(BARRIER_TYPE.Value),
			BARRIER = new NmFloat(BARRIER.Value),
			UNIT_ATK = new NmFloat(UNIT_ATK.Value),
			STRUCTURE_ATK = new NmFloat(STRUCTURE_ATK.Value),
			ATK_DELAY = new NmFloat(ATK_DELAY.Value),
			MOVE_SPEED = new NmFloat(MOVE_SPEED.Value),
			DASH_SPEED = new NmFloat(DASH_SPEED.Value),
			SIGHT = new NmFloat(SIGHT.Value),
			MASS = new NmInt(MASS.Value),
			PREFAB_NAME = (PREFAB_NAME.Clone() as string),
			RANGETYPE = new NmInt(RANGETYPE.Value),
			VERSION = new NmInt(VERSION.Value)
		};
	}
}
