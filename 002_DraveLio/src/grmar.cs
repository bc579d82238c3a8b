/*
 * Converts game and networking records to and from Proud Message buffers as a flat run of fields,
 * with no tags or per-field lengths; only collections carry a count. For each record type, Read
 * creates a new instance and passes it to ReadRef, which fills the fields in a fixed order, and
 * Write emits the same fields in that same order, so a message decodes only when both ends agree
 * on order and types. Nested records, lists, dictionaries and enums are handled by further
 * overloads with the same names, picked by the compiler from each field's declared type.
 * Collections put a ushort element count before their items, and enums travel as a ushort.
 */
using System.Collections.Generic;
using Nettention.Proud;

/// <summary>
/// Every member is static and keeps no state of its own; each call works only on the Message it is
/// given. Deriving from Marshaler makes the base helpers for library types reachable; those helpers
/// are called fully qualified below for host ids, addresses and byte arrays.
/// </summary>
public class grmar : Nettention.Proud.Marshaler
{
	/// <summary>
	/// The out parameter always receives a new, non-null PkRmiContext before decoding starts. If a
	/// read fails, the caller gets a partly filled object together with false rather than null;
	/// every Read(out) wrapper below follows this pattern.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out PkRmiContext __out)
	{
		__out = new PkRmiContext();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// ok is cleared only by the reads wrapped in an if: uniqueID, priority, reliability,
	/// encryptMode and compressMode. A true result says those five were read; the unwrapped fields
	/// keep whatever the Message call left in them.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PkRmiContext __out)
	{
		bool ok = true;
		__msg.Read(ref __out.relayed);
		Nettention.Proud.Marshaler.Read(__msg, ref __out.sentFrom);
		__msg.Read(ref __out.maxDirectP2PMulticastCount);
		if (!__msg.Read(ref __out.uniqueID)) ok = false;
		if (!__msg.Read(ref __out.priority)) ok = false;
		if (!__msg.Read(ref __out.reliability)) ok = false;
		__msg.Read(ref __out.enableLoopback);
		__msg.Read(ref __out.enableP2PJitTrigger);
		__msg.Read(ref __out.allowRelaySend);
		__msg.Read(ref __out.forceRelayThresholdRatio);
		if (!__msg.Read(ref __out.encryptMode)) ok = false;
		if (!__msg.Read(ref __out.compressMode)) ok = false;
		return ok;
	}
	/// <summary>
	/// Writes the twelve fields in exactly the order ReadRef reads them. If two lines are swapped
	/// here but not in ReadRef, and the two values differ in size, every field after them is read
	/// from the wrong offset and the rest of the message decodes as garbage.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PkRmiContext __in)
	{
		__msg.Write(__in.relayed);
		Nettention.Proud.Marshaler.Write(__msg, __in.sentFrom);
		__msg.Write(__in.maxDirectP2PMulticastCount);
		__msg.Write(__in.uniqueID);
		__msg.Write(__in.priority);
		__msg.Write(__in.reliability);
		__msg.Write(__in.enableLoopback);
		__msg.Write(__in.enableP2PJitTrigger);
		__msg.Write(__in.allowRelaySend);
		__msg.Write(__in.forceRelayThresholdRatio);
		__msg.Write(__in.encryptMode);
		__msg.Write(__in.compressMode);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PkErrorInfo __out)
	{
		__out = new PkErrorInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Only errorType and detailType affect the result. remote is read by the base helper and
	/// comment is read last, so a short buffer at the end loses the comment without changing the
	/// return value.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PkErrorInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(out __out.errorType)) ok = false;
		if (!__msg.Read(out __out.detailType)) ok = false;
		Nettention.Proud.Marshaler.Read(__msg, ref __out.remote);
		__msg.Read(out __out.comment);
		return ok;
	}
	/// <summary>
	/// Keep in step with ReadRef: the two type fields, the remote id through the base helper, then
	/// the comment string.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PkErrorInfo __in)
	{
		__msg.Write(__in.errorType);
		__msg.Write(__in.detailType);
		Nettention.Proud.Marshaler.Write(__msg, __in.remote);
		__msg.Write(__in.comment);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PkServerConnectionState __out)
	{
		__out = new PkServerConnectionState();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Neither read is checked, so ok is never cleared and this overload returns true even when the
	/// buffer holds fewer bytes than the two fields need.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PkServerConnectionState __out)
	{
		bool ok = true;
		__msg.Read(ref __out.connectionState);
		__msg.Read(ref __out.realUdpEnabled);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PkServerConnectionState __in)
	{
		__msg.Write(__in.connectionState);
		__msg.Write(__in.realUdpEnabled);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PkNetClientStats __out)
	{
		__out = new PkNetClientStats();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Eight of the nine counters are checked; the serverUdpEnabled read in the middle does not
	/// clear ok, but the reads after it still run and are still checked.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PkNetClientStats __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.totalTcpReceiveBytes)) ok = false;
		if (!__msg.Read(ref __out.totalTcpSendBytes)) ok = false;
		if (!__msg.Read(ref __out.totalUdpSendCount)) ok = false;
		if (!__msg.Read(ref __out.totalUdpSendBytes)) ok = false;
		if (!__msg.Read(ref __out.totalUdpReceiveCount)) ok = false;
		if (!__msg.Read(ref __out.totalUdpReceiveBytes)) ok = false;
		if (!__msg.Read(ref __out.remotePeerCount)) ok = false;
		__msg.Read(ref __out.serverUdpEnabled);
		if (!__msg.Read(ref __out.directP2PEnabledPeerCount)) ok = false;
		return ok;
	}
	/// <summary>
	/// The counter order here is the wire contract for PkNetClientStats; adding a counter means
	/// adding it at the same position in ReadRef.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PkNetClientStats __in)
	{
		__msg.Write(__in.totalTcpReceiveBytes);
		__msg.Write(__in.totalTcpSendBytes);
		__msg.Write(__in.totalUdpSendCount);
		__msg.Write(__in.totalUdpSendBytes);
		__msg.Write(__in.totalUdpReceiveCount);
		__msg.Write(__in.totalUdpReceiveBytes);
		__msg.Write(__in.remotePeerCount);
		__msg.Write(__in.serverUdpEnabled);
		__msg.Write(__in.directP2PEnabledPeerCount);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PkDirectP2PInfo __out)
	{
		__out = new PkDirectP2PInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The three addresses use the base Marshaler helper and the flag uses Message.Read. None of
	/// the four results is checked, so this overload always returns true.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PkDirectP2PInfo __out)
	{
		bool ok = true;
		Nettention.Proud.Marshaler.Read(__msg, ref __out.localUdpSocketAddr);
		Nettention.Proud.Marshaler.Read(__msg, ref __out.localToRemoteAddr);
		Nettention.Proud.Marshaler.Read(__msg, ref __out.remoteToLocalAddr);
		__msg.Read(ref __out.hasBeenHolepunched);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PkDirectP2PInfo __in)
	{
		Nettention.Proud.Marshaler.Write(__msg, __in.localUdpSocketAddr);
		Nettention.Proud.Marshaler.Write(__msg, __in.localToRemoteAddr);
		Nettention.Proud.Marshaler.Write(__msg, __in.remoteToLocalAddr);
		__msg.Write(__in.hasBeenHolepunched);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktRoomInfo __out)
	{
		__out = new PktRoomInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// password is a string between two checked numbers. Any length data that the string read
	/// consumes decides where owner_uid starts, so the string must be written and read with
	/// matching calls on both sides.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktRoomInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.room_number)) ok = false;
		__msg.Read(out __out.password);
		if (!__msg.Read(ref __out.owner_uid)) ok = false;
		if (!__msg.Read(ref __out.stage_id)) ok = false;
		if (!__msg.Read(ref __out.stage_lv)) ok = false;
		// room_data is read through the base helper's out overload, which replaces the field with
		// a new value instead of filling an existing one.
		Nettention.Proud.Marshaler.Read(__msg, out __out.room_data);
		if (!__msg.Read(ref __out.start_ms)) ok = false;
		__msg.Read(ref __out.max_member);
		return ok;
	}
	/// <summary>
	/// Same eight fields as ReadRef, with room_data again going through the base helper.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktRoomInfo __in)
	{
		__msg.Write(__in.room_number);
		__msg.Write(__in.password);
		__msg.Write(__in.owner_uid);
		__msg.Write(__in.stage_id);
		__msg.Write(__in.stage_lv);
		Nettention.Proud.Marshaler.Write(__msg, __in.room_data);
		__msg.Write(__in.start_ms);
		__msg.Write(__in.max_member);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktRoomUserInfo __out)
	{
		__out = new PktRoomUserInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Only uid, internal_game_alive_ts and team can turn the result false; the other fifteen or so
	/// reads, the player_data pair included, are not checked.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktRoomUserInfo __out)
	{
		bool ok = true;
		__msg.Read(ref __out.member_idx);
		__msg.Read(ref __out.net_id);
		__msg.Read(ref __out.is_host);
		__msg.Read(out __out.nick);
		if (!__msg.Read(ref __out.uid)) ok = false;
		__msg.Read(ref __out.user_hero);
		__msg.Read(ref __out.user_elo);
		__msg.Read(ref __out.has_signal);
		// The element count of player_data is not on the wire. Exactly two entries are read by
		// index, so the player_data array must already exist with at least two slots before
		// ReadRef runs; a missing or shorter array throws instead of returning false.
		for (int i = 0; i < 2; i++)
		{
			Nettention.Proud.Marshaler.Read(__msg, out __out.player_data[i]);
		}
		__msg.Read(ref __out.lat_x1000);
		__msg.Read(ref __out.lon_x1000);
		if (!__msg.Read(ref __out.internal_game_alive_ts)) ok = false;
		__msg.Read(ref __out.give_total_damage);
		if (!__msg.Read(ref __out.team)) ok = false;
		__msg.Read(ref __out.is_loading_complete);
		__msg.Read(ref __out.slot_id);
		__msg.Read(ref __out.ladder_rank);
		__msg.Read(ref __out.ai_id);
		__msg.Read(ref __out.introComplete);
		__msg.Read(ref __out.account_level);
		return ok;
	}
	/// <summary>
	/// The field order, including the two player_data entries in the middle, must match ReadRef
	/// line for line.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktRoomUserInfo __in)
	{
		__msg.Write(__in.member_idx);
		__msg.Write(__in.net_id);
		__msg.Write(__in.is_host);
		__msg.Write(__in.nick);
		__msg.Write(__in.uid);
		__msg.Write(__in.user_hero);
		__msg.Write(__in.user_elo);
		__msg.Write(__in.has_signal);
		// Writes only indexes 0 and 1; any later player_data entries are not sent, and a
		// collection with fewer than two entries throws on the missing index.
		for (int i = 0; i < 2; i++)
		{
			Nettention.Proud.Marshaler.Write(__msg, __in.player_data[i]);
		}
		__msg.Write(__in.lat_x1000);
		__msg.Write(__in.lon_x1000);
		__msg.Write(__in.internal_game_alive_ts);
		__msg.Write(__in.give_total_damage);
		__msg.Write(__in.team);
		__msg.Write(__in.is_loading_complete);
		__msg.Write(__in.slot_id);
		__msg.Write(__in.ladder_rank);
		__msg.Write(__in.ai_id);
		__msg.Write(__in.introComplete);
		__msg.Write(__in.account_level);
	}

	public static bool Read(Nettention.Proud.Message __msg, out sKDA __out)
	{
		__out = new sKDA();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// All five fields are checked. A failure clears ok but does not stop the method, so the
	/// remaining fields are still read from wherever the Message position now is.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, sKDA __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		if (!__msg.Read(ref __out.team)) ok = false;
		if (!__msg.Read(ref __out.kill)) ok = false;
		if (!__msg.Read(ref __out.death)) ok = false;
		if (!__msg.Read(ref __out.assist)) ok = false;
		return ok;
	}
	/// <summary>
	/// Five fields, in the same order as ReadRef.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, sKDA __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.team);
		__msg.Write(__in.kill);
		__msg.Write(__in.death);
		__msg.Write(__in.assist);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktMatchUserInfo __out)
	{
		__out = new PktMatchUserInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Only six scalar reads are checked (usn, leaderCard, foil_id, ai_id, clanNo, battleKey). The
	/// nested deckinfo and era list reads return results that are discarded, so a damaged list
	/// inside this record does not make the result false.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktMatchUserInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(ref __out.elo);
		__msg.Read(ref __out.level);
		__msg.Read(ref __out.ladder_rank);
		if (!__msg.Read(ref __out.leaderCard)) ok = false;
		if (!__msg.Read(ref __out.foil_id)) ok = false;
		// deckinfo goes through whichever overload in this class matches its declared type. It
		// sits on the wire between foil_id and good_point, so a change in its encoding moves every
		// field after it.
		Read(__msg, out __out.deckinfo);
		__msg.Read(ref __out.good_point);
		__msg.Read(ref __out.send_good);
		if (!__msg.Read(ref __out.ai_id)) ok = false;
		__msg.Read(out __out.nick);
		__msg.Read(ref __out.is_login);
		__msg.Read(ref __out.is_connected);
		__msg.Read(ref __out.is_loading);
		__msg.Read(ref __out.is_intro);
		__msg.Read(ref __out.is_leader_create);
		__msg.Read(ref __out.slot_idx);
		__msg.Read(out __out.clanName);
		if (!__msg.Read(ref __out.clanNo)) ok = false;
		if (!__msg.Read(ref __out.battleKey)) ok = false;
		__msg.Read(ref __out.tierCode);
		__msg.Read(ref __out.faction);
		__msg.Read(ref __out.deck_id);
		__msg.Read(ref __out.rematch_count);
		__msg.Read(ref __out.leader_training_idx);
		__msg.Read(ref __out.foil_training_id);
		// The two era lists close the record; both are read with the same overload set, each with
		// its own count in front.
		Read(__msg, out __out.era_skill_list);
		Read(__msg, out __out.era_group_skill_list);
		return ok;
	}
	/// <summary>
	/// The 26 entries here mirror ReadRef one to one, nested deckinfo and the two era lists
	/// included; PktMatchingInfo reuses this method as its first step.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktMatchUserInfo __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.elo);
		__msg.Write(__in.level);
		__msg.Write(__in.ladder_rank);
		__msg.Write(__in.leaderCard);
		__msg.Write(__in.foil_id);
		Write(__msg, __in.deckinfo);
		__msg.Write(__in.good_point);
		__msg.Write(__in.send_good);
		__msg.Write(__in.ai_id);
		__msg.Write(__in.nick);
		__msg.Write(__in.is_login);
		__msg.Write(__in.is_connected);
		__msg.Write(__in.is_loading);
		__msg.Write(__in.is_intro);
		__msg.Write(__in.is_leader_create);
		__msg.Write(__in.slot_idx);
		__msg.Write(__in.clanName);
		__msg.Write(__in.clanNo);
		__msg.Write(__in.battleKey);
		__msg.Write(__in.tierCode);
		__msg.Write(__in.faction);
		__msg.Write(__in.deck_id);
		__msg.Write(__in.rematch_count);
		__msg.Write(__in.leader_training_idx);
		__msg.Write(__in.foil_training_id);
		Write(__msg, __in.era_skill_list);
		Write(__msg, __in.era_group_skill_list);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktMatchingInfo __out)
	{
		__out = new PktMatchingInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The cast picks the PktMatchUserInfo overload, so all of that record's fields come first on
	/// the wire, followed by the server IP and port. The base ReadRef result is ignored, so this
	/// returns true even if the base part failed.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktMatchingInfo __out)
	{
		bool ok = true;
		ReadRef(__msg, (PktMatchUserInfo)__out);
		__msg.Read(out __out.matchingServerIP);
		__msg.Read(ref __out.matchingServerPort);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktMatchingInfo __in)
	{
		// Writes the PktMatchUserInfo part through the same cast first, then the two server
		// fields; the order must stay in step with ReadRef above.
		Write(__msg, (PktMatchUserInfo)__in);
		__msg.Write(__in.matchingServerIP);
		__msg.Write(__in.matchingServerPort);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktReconnectData __out)
	{
		__out = new PktReconnectData();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The first four ids and flags are unchecked. From Hp onward every read is checked, so a
	/// buffer that ends partway through the position or direction values returns false.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktReconnectData __out)
	{
		bool ok = true;
		__msg.Read(ref __out.ownerId);
		__msg.Read(ref __out.entityId);
		__msg.Read(ref __out.team);
		__msg.Read(ref __out.entityFlag);
		if (!__msg.Read(ref __out.Hp)) ok = false;
		if (!__msg.Read(ref __out.posX)) ok = false;
		if (!__msg.Read(ref __out.posY)) ok = false;
		if (!__msg.Read(ref __out.posZ)) ok = false;
		if (!__msg.Read(ref __out.dirX)) ok = false;
		if (!__msg.Read(ref __out.dirY)) ok = false;
		if (!__msg.Read(ref __out.dirZ)) ok = false;
		if (!__msg.Read(ref __out.usn)) ok = false;
		if (!__msg.Read(ref __out.maxHP)) ok = false;
		if (!__msg.Read(ref __out.skillCoolTime)) ok = false;
		if (!__msg.Read(ref __out.secondHP)) ok = false;
		if (!__msg.Read(ref __out.maxSecondHP)) ok = false;
		return ok;
	}
	/// <summary>
	/// Sixteen fields, in the same order as ReadRef: ids first, then Hp, position, direction, usn
	/// and the three HP and cooldown values.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktReconnectData __in)
	{
		__msg.Write(__in.ownerId);
		__msg.Write(__in.entityId);
		__msg.Write(__in.team);
		__msg.Write(__in.entityFlag);
		__msg.Write(__in.Hp);
		__msg.Write(__in.posX);
		__msg.Write(__in.posY);
		__msg.Write(__in.posZ);
		__msg.Write(__in.dirX);
		__msg.Write(__in.dirY);
		__msg.Write(__in.dirZ);
		__msg.Write(__in.usn);
		__msg.Write(__in.maxHP);
		__msg.Write(__in.skillCoolTime);
		__msg.Write(__in.secondHP);
		__msg.Write(__in.maxSecondHP);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktEntityCreateData __out)
	{
		__out = new PktEntityCreateData();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The four HP values are checked; extraSetting, the last field, is not. A buffer that ends
	/// exactly before extraSetting still returns true.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktEntityCreateData __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.hp)) ok = false;
		if (!__msg.Read(ref __out.maxHP)) ok = false;
		if (!__msg.Read(ref __out.secondHP)) ok = false;
		if (!__msg.Read(ref __out.maxSecondHP)) ok = false;
		__msg.Read(ref __out.extraSetting);
		return ok;
	}
	/// <summary>
	/// The five fields are written in the order ReadRef expects.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktEntityCreateData __in)
	{
		__msg.Write(__in.hp);
		__msg.Write(__in.maxHP);
		__msg.Write(__in.secondHP);
		__msg.Write(__in.maxSecondHP);
		__msg.Write(__in.extraSetting);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktReconnectDataUpdateEntity __out)
	{
		__out = new PktReconnectDataUpdateEntity();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Unlike the other readers, a failed element in any of the four fixed arrays returns false at
	/// once, leaving the later arrays and both speeds unread. The scalar reads before and after the
	/// arrays only clear ok.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktReconnectDataUpdateEntity __out)
	{
		bool ok = true;
		__msg.Read(ref __out.entityId);
		__msg.Read(ref __out.skillId);
		__msg.Read(ref __out.skillInstanceId);
		__msg.Read(ref __out.skillTargetId);
		// Each of the four arrays has exactly ten elements with no count on the wire, 40 values in
		// all, and all four must already be allocated with at least ten slots. For example, a
		// failure at ability_caster_list[3] returns after 13 elements and leaves status_list
		// untouched.
		for (int i = 0; i < 10; i++)
		{
			if (!__msg.Read(ref __out.ability_list[i])) return false;
		}
		for (int i = 0; i < 10; i++)
		{
			if (!__msg.Read(ref __out.ability_caster_list[i])) return false;
		}
		for (int i = 0; i < 10; i++)
		{
			if (!__msg.Read(ref __out.status_list[i])) return false;
		}
		for (int i = 0; i < 10; i++)
		{
			if (!__msg.Read(ref __out.ability_remain_time_list[i])) return false;
		}
		if (!__msg.Read(ref __out.attackSpeed)) ok = false;
		if (!__msg.Read(ref __out.moveSpeed)) ok = false;
		return ok;
	}
	/// <summary>
	/// Writes the four ids, then ten elements from each array in order, then the two speeds; the
	/// total must match the 40 fixed reads in ReadRef.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktReconnectDataUpdateEntity __in)
	{
		__msg.Write(__in.entityId);
		__msg.Write(__in.skillId);
		__msg.Write(__in.skillInstanceId);
		__msg.Write(__in.skillTargetId);
		// Only indexes 0 to 9 are written. Longer arrays are cut to ten, and shorter ones throw
		// when the loop reaches a missing index.
		for (int i = 0; i < 10; i++)
		{
			__msg.Write(__in.ability_list[i]);
		}
		for (int i = 0; i < 10; i++)
		{
			__msg.Write(__in.ability_caster_list[i]);
		}
		for (int i = 0; i < 10; i++)
		{
			__msg.Write(__in.status_list[i]);
		}
		for (int i = 0; i < 10; i++)
		{
			__msg.Write(__in.ability_remain_time_list[i]);
		}
		__msg.Write(__in.attackSpeed);
		__msg.Write(__in.moveSpeed);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktMatchUserSimpleInfo __out)
	{
		__out = new PktMatchUserSimpleInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Only usn and clanNo are checked. deckinfo and mode go through nested overloads whose results
	/// are discarded, and elo, the final field, follows mode on the wire.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktMatchUserSimpleInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(ref __out.leaderCardId);
		__msg.Read(ref __out.foilID);
		__msg.Read(out __out.nick);
		__msg.Read(ref __out.faction);
		if (!__msg.Read(ref __out.clanNo)) ok = false;
		__msg.Read(ref __out.clanMemberGrade);
		Read(__msg, out __out.deckinfo);
		__msg.Read(out __out.clanName);
		__msg.Read(ref __out.tierCode);
		__msg.Read(ref __out.ladder_rank);
		Read(__msg, out __out.mode);
		__msg.Read(ref __out.elo);
		return ok;
	}
	/// <summary>
	/// The thirteen fields are written in ReadRef order; deckinfo and mode use the same nested
	/// overloads as the reader.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktMatchUserSimpleInfo __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.leaderCardId);
		__msg.Write(__in.foilID);
		__msg.Write(__in.nick);
		__msg.Write(__in.faction);
		__msg.Write(__in.clanNo);
		__msg.Write(__in.clanMemberGrade);
		Write(__msg, __in.deckinfo);
		__msg.Write(__in.clanName);
		__msg.Write(__in.tierCode);
		__msg.Write(__in.ladder_rank);
		Write(__msg, __in.mode);
		__msg.Write(__in.elo);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktLevelResourceData __out)
	{
		__out = new PktLevelResourceData();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The first three ids are unchecked. The position, maxHP, skillCoolTime and maxSecondHP reads
	/// are checked, so any of them failing returns false.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktLevelResourceData __out)
	{
		bool ok = true;
		__msg.Read(ref __out.startEntityId);
		__msg.Read(ref __out.team);
		__msg.Read(ref __out.entityUnitId);
		if (!__msg.Read(ref __out.pos_x)) ok = false;
		if (!__msg.Read(ref __out.pos_y)) ok = false;
		if (!__msg.Read(ref __out.pos_z)) ok = false;
		if (!__msg.Read(ref __out.maxHP)) ok = false;
		if (!__msg.Read(ref __out.skillCoolTime)) ok = false;
		if (!__msg.Read(ref __out.maxSecondHP)) ok = false;
		return ok;
	}
	/// <summary>
	/// Nine fields in ReadRef order; records of this type also travel inside the count-prefixed
	/// list further down.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktLevelResourceData __in)
	{
		__msg.Write(__in.startEntityId);
		__msg.Write(__in.team);
		__msg.Write(__in.entityUnitId);
		__msg.Write(__in.pos_x);
		__msg.Write(__in.pos_y);
		__msg.Write(__in.pos_z);
		__msg.Write(__in.maxHP);
		__msg.Write(__in.skillCoolTime);
		__msg.Write(__in.maxSecondHP);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktRoomUserInfoForMatchingServer __out)
	{
		__out = new PktRoomUserInfoForMatchingServer();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// matchIndex and usn are checked, and the nick string between them is not. A failed nick read
	/// still moves on to usn.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktRoomUserInfoForMatchingServer __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.matchIndex)) ok = false;
		__msg.Read(out __out.nick);
		if (!__msg.Read(ref __out.usn)) ok = false;
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktRoomUserInfoForMatchingServer __in)
	{
		__msg.Write(__in.matchIndex);
		__msg.Write(__in.nick);
		__msg.Write(__in.usn);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktRoomUserRankingPoint __out)
	{
		__out = new PktRoomUserRankingPoint();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The result depends only on usn; rankingPoint, the last field, is unchecked.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktRoomUserRankingPoint __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(ref __out.rankingPoint);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktRoomUserRankingPoint __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.rankingPoint);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktLeaderBattleRecord __out)
	{
		__out = new PktLeaderBattleRecord();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Of the thirteen fields only Usn is checked. The counters after LeaderId are read one after
	/// another with no check, so this overload reports success as long as the first read succeeds.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktLeaderBattleRecord __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.Usn)) ok = false;
		__msg.Read(ref __out.LeaderId);
		__msg.Read(ref __out.EnemyLeaderKillCount);
		__msg.Read(ref __out.EnemyTowerKillCount);
		__msg.Read(ref __out.LeaderDieCount);
		__msg.Read(ref __out.EnemyNexusKillCount);
		__msg.Read(ref __out.ActiveSkillUseCount);
		__msg.Read(ref __out.GetHpPackGainCount);
		__msg.Read(ref __out.SummonUniqueSquadCardCount);
		__msg.Read(ref __out.SummonEpicSquadCardCount);
		__msg.Read(ref __out.SummonRareSquadCardCount);
		__msg.Read(ref __out.SummonCommonSquadCardCount);
		// pad_dummy is serialized like any other field. Dropping it on one side would make
		// PktLeaderReconnectInfo read ReviveCoolTime from the bytes that belong to pad_dummy.
		__msg.Read(ref __out.pad_dummy);
		return ok;
	}
	/// <summary>
	/// The thirteen fields are written in ReadRef order, ending with pad_dummy.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktLeaderBattleRecord __in)
	{
		__msg.Write(__in.Usn);
		__msg.Write(__in.LeaderId);
		__msg.Write(__in.EnemyLeaderKillCount);
		__msg.Write(__in.EnemyTowerKillCount);
		__msg.Write(__in.LeaderDieCount);
		__msg.Write(__in.EnemyNexusKillCount);
		__msg.Write(__in.ActiveSkillUseCount);
		__msg.Write(__in.GetHpPackGainCount);
		__msg.Write(__in.SummonUniqueSquadCardCount);
		__msg.Write(__in.SummonEpicSquadCardCount);
		__msg.Write(__in.SummonRareSquadCardCount);
		__msg.Write(__in.SummonCommonSquadCardCount);
		__msg.Write(__in.pad_dummy);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktLeaderReconnectInfo __out)
	{
		__out = new PktLeaderReconnectInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// battleRecord is read through the nested overload and its result is ignored. ReviveCoolTime
	/// starts right after the record's last field, pad_dummy, and is the only read that can make
	/// this return false.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktLeaderReconnectInfo __out)
	{
		bool ok = true;
		Read(__msg, out __out.battleRecord);
		if (!__msg.Read(ref __out.ReviveCoolTime)) ok = false;
		return ok;
	}
	/// <summary>
	/// The nested record goes first, then the cooldown, matching ReadRef.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktLeaderReconnectInfo __in)
	{
		Write(__msg, __in.battleRecord);
		__msg.Write(__in.ReviveCoolTime);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktAddedCard __out)
	{
		__out = new PktAddedCard();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Both fields are checked, so a short buffer gives false while the first field may still have
	/// been filled.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktAddedCard __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.card_id)) ok = false;
		if (!__msg.Read(ref __out.added_count)) ok = false;
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktAddedCard __in)
	{
		__msg.Write(__in.card_id);
		__msg.Write(__in.added_count);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktFirstPromotionReward __out)
	{
		__out = new PktFirstPromotionReward();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The three numeric rewards are checked; added_card_list comes last with its own count prefix,
	/// and its result is not used.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktFirstPromotionReward __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.pack_id)) ok = false;
		if (!__msg.Read(ref __out.added_cash)) ok = false;
		if (!__msg.Read(ref __out.added_gold)) ok = false;
		Read(__msg, out __out.added_card_list);
		return ok;
	}
	/// <summary>
	/// The list is written last through the List&lt;PktAddedCard&gt; overload, which puts the
	/// ushort count first.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktFirstPromotionReward __in)
	{
		__msg.Write(__in.pack_id);
		__msg.Write(__in.added_cash);
		__msg.Write(__in.added_gold);
		Write(__msg, __in.added_card_list);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PKtRankingInfo __out)
	{
		__out = new PKtRankingInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Only usn is checked; ranking, the second field, is read without a check.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PKtRankingInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(ref __out.ranking);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PKtRankingInfo __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.ranking);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktGameOverDetail __out)
	{
		__out = new PktGameOverDetail();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Five reads are checked: usn, playedMilliSeconds, rankingFactionGrade, balanceGold and
	/// balanceCash. The gameKey string and the two nested records are read without checks, so a
	/// mismatch inside them shifts ranking_type and the two scores that follow.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktGameOverDetail __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(ref __out.winfaction);
		__msg.Read(ref __out.slotId);
		__msg.Read(ref __out.missionCompleteCnt);
		__msg.Read(ref __out.faction);
		__msg.Read(ref __out.winCount);
		if (!__msg.Read(ref __out.playedMilliSeconds)) ok = false;
		__msg.Read(ref __out.result);
		__msg.Read(ref __out.packId);
		__msg.Read(ref __out.is_guarantee_pack);
		__msg.Read(ref __out.packSlotId);
		__msg.Read(ref __out.elo);
		__msg.Read(ref __out.rankingPoint);
		__msg.Read(ref __out.tier);
		__msg.Read(ref __out.scoreFactionGrade);
		if (!__msg.Read(ref __out.rankingFactionGrade)) ok = false;
		__msg.Read(ref __out.mentalpoint);
		__msg.Read(out __out.gameKey);
		if (!__msg.Read(ref __out.balanceGold)) ok = false;
		if (!__msg.Read(ref __out.balanceCash)) ok = false;
		__msg.Read(ref __out.rewardBattleCount);
		__msg.Read(ref __out.goldBoosterRate);
		__msg.Read(ref __out.added_ranking_point);
		__msg.Read(ref __out.error);
		// Both nested values are read through overloads picked by the fields' declared types.
		// first_promotion_reward in turn ends with its own counted card list, so the size of that
		// list decides where ranking_info begins.
		Read(__msg, out __out.first_promotion_reward);
		Read(__msg, out __out.ranking_info);
		__msg.Read(ref __out.ranking_type);
		__msg.Read(ref __out.ranking_score);
		__msg.Read(ref __out.ranking_score_prev);
		return ok;
	}
	/// <summary>
	/// The 29 entries follow ReadRef exactly, with the two nested values written just before the
	/// three trailing ranking fields.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktGameOverDetail __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.winfaction);
		__msg.Write(__in.slotId);
		__msg.Write(__in.missionCompleteCnt);
		__msg.Write(__in.faction);
		__msg.Write(__in.winCount);
		__msg.Write(__in.playedMilliSeconds);
		__msg.Write(__in.result);
		__msg.Write(__in.packId);
		__msg.Write(__in.is_guarantee_pack);
		__msg.Write(__in.packSlotId);
		__msg.Write(__in.elo);
		__msg.Write(__in.rankingPoint);
		__msg.Write(__in.tier);
		__msg.Write(__in.scoreFactionGrade);
		__msg.Write(__in.rankingFactionGrade);
		__msg.Write(__in.mentalpoint);
		__msg.Write(__in.gameKey);
		__msg.Write(__in.balanceGold);
		__msg.Write(__in.balanceCash);
		__msg.Write(__in.rewardBattleCount);
		__msg.Write(__in.goldBoosterRate);
		__msg.Write(__in.added_ranking_point);
		__msg.Write(__in.error);
		Write(__msg, __in.first_promotion_reward);
		Write(__msg, __in.ranking_info);
		__msg.Write(__in.ranking_type);
		__msg.Write(__in.ranking_score);
		__msg.Write(__in.ranking_score_prev);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktChatRoomUserInfo __out)
	{
		__out = new PktChatRoomUserInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// usn and battleKey are checked, and the nick string and clanMemberGrade between them are not.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktChatRoomUserInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(out __out.nick);
		__msg.Read(ref __out.clanMemberGrade);
		if (!__msg.Read(ref __out.battleKey)) ok = false;
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktChatRoomUserInfo __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.nick);
		__msg.Write(__in.clanMemberGrade);
		__msg.Write(__in.battleKey);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktChatInfo __out)
	{
		__out = new PktChatInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// chatType is read through a nested overload placed between timestamp and usn. Only timestamp
	/// and usn affect the result; the two strings and the last two fields do not.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktChatInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.timestamp)) ok = false;
		Read(__msg, out __out.chatType);
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(ref __out.clanMemberGrade);
		__msg.Read(out __out.nick);
		__msg.Read(out __out.chatMsg);
		__msg.Read(ref __out.extraValue);
		__msg.Read(ref __out.leaderCardId);
		return ok;
	}
	/// <summary>
	/// Writes chatType through the matching nested overload so that usn and the rest line up for
	/// the reader.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktChatInfo __in)
	{
		__msg.Write(__in.timestamp);
		Write(__msg, __in.chatType);
		__msg.Write(__in.usn);
		__msg.Write(__in.clanMemberGrade);
		__msg.Write(__in.nick);
		__msg.Write(__in.chatMsg);
		__msg.Write(__in.extraValue);
		__msg.Write(__in.leaderCardId);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktCardDonationInfo __out)
	{
		__out = new PktCardDonationInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// cardDonationType comes right after timestamp through a nested overload. Of the eleven
	/// fields, timestamp, donationUsn, usn and initTimestamp are checked.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktCardDonationInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.timestamp)) ok = false;
		Read(__msg, out __out.cardDonationType);
		if (!__msg.Read(ref __out.donationUsn)) ok = false;
		__msg.Read(ref __out.totalDonationCount);
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(out __out.nick);
		__msg.Read(ref __out.cardId);
		__msg.Read(ref __out.cardCnt);
		__msg.Read(ref __out.maxCard);
		__msg.Read(ref __out.totalCardCnt);
		if (!__msg.Read(ref __out.initTimestamp)) ok = false;
		return ok;
	}
	/// <summary>
	/// Eleven fields in ReadRef order; initTimestamp is last on both sides.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktCardDonationInfo __in)
	{
		__msg.Write(__in.timestamp);
		Write(__msg, __in.cardDonationType);
		__msg.Write(__in.donationUsn);
		__msg.Write(__in.totalDonationCount);
		__msg.Write(__in.usn);
		__msg.Write(__in.nick);
		__msg.Write(__in.cardId);
		__msg.Write(__in.cardCnt);
		__msg.Write(__in.maxCard);
		__msg.Write(__in.totalCardCnt);
		__msg.Write(__in.initTimestamp);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktCardDonorInfo __out)
	{
		__out = new PktCardDonorInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The three leading ids are checked and the donor name and card values that follow are not.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktCardDonorInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.timestamp)) ok = false;
		if (!__msg.Read(ref __out.usn)) ok = false;
		if (!__msg.Read(ref __out.donorUsn)) ok = false;
		__msg.Read(out __out.donorNick);
		__msg.Read(ref __out.cardId);
		__msg.Read(ref __out.cardCnt);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktCardDonorInfo __in)
	{
		__msg.Write(__in.timestamp);
		__msg.Write(__in.usn);
		__msg.Write(__in.donorUsn);
		__msg.Write(__in.donorNick);
		__msg.Write(__in.cardId);
		__msg.Write(__in.cardCnt);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktClanMemberInfo __out)
	{
		__out = new PktClanMemberInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Only usn is checked. hash and time_stamp are read with out between ladder_rank and
	/// leader_foil_id, so their encoding decides where leader_foil_id starts.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktClanMemberInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(out __out.nick);
		__msg.Read(ref __out.leader_card_id);
		__msg.Read(ref __out.level);
		__msg.Read(ref __out.tiercode);
		__msg.Read(ref __out.ladder_rank);
		__msg.Read(out __out.hash);
		__msg.Read(out __out.time_stamp);
		__msg.Read(ref __out.leader_foil_id);
		return ok;
	}
	/// <summary>
	/// Nine fields, in the same order as ReadRef.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktClanMemberInfo __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.nick);
		__msg.Write(__in.leader_card_id);
		__msg.Write(__in.level);
		__msg.Write(__in.tiercode);
		__msg.Write(__in.ladder_rank);
		__msg.Write(__in.hash);
		__msg.Write(__in.time_stamp);
		__msg.Write(__in.leader_foil_id);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktBattleInfo __out)
	{
		__out = new PktBattleInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// mode and vecUsers are nested reads whose results are ignored; roomNumber, startTime and
	/// battleKey are the checked fields. gameInfo and ip are read with out, so they are replaced,
	/// not filled.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktBattleInfo __out)
	{
		bool ok = true;
		Read(__msg, out __out.mode);
		if (!__msg.Read(ref __out.roomNumber)) ok = false;
		if (!__msg.Read(ref __out.startTime)) ok = false;
		if (!__msg.Read(ref __out.battleKey)) ok = false;
		Read(__msg, out __out.vecUsers);
		__msg.Read(out __out.gameInfo);
		__msg.Read(out __out.ip);
		__msg.Read(ref __out.port);
		return ok;
	}
	/// <summary>
	/// Keep the nested mode first and vecUsers after battleKey, exactly as ReadRef expects.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktBattleInfo __in)
	{
		Write(__msg, __in.mode);
		__msg.Write(__in.roomNumber);
		__msg.Write(__in.startTime);
		__msg.Write(__in.battleKey);
		Write(__msg, __in.vecUsers);
		__msg.Write(__in.gameInfo);
		__msg.Write(__in.ip);
		__msg.Write(__in.port);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktClanMemberBattleInfo __out)
	{
		__out = new PktClanMemberBattleInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// Four nested values (status, mode, teamDark, teamLight) follow timestamp, and their results
	/// are ignored. Only timestamp, battleKey and startTime can make this return false.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktClanMemberBattleInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.timestamp)) ok = false;
		Read(__msg, out __out.status);
		Read(__msg, out __out.mode);
		Read(__msg, out __out.teamDark);
		Read(__msg, out __out.teamLight);
		__msg.Read(ref __out.invokerId);
		__msg.Read(ref __out.darkScore);
		__msg.Read(ref __out.lightScore);
		if (!__msg.Read(ref __out.battleKey)) ok = false;
		__msg.Read(out __out.ip);
		__msg.Read(ref __out.port);
		if (!__msg.Read(ref __out.startTime)) ok = false;
		__msg.Read(out __out.battledetail);
		__msg.Read(ref __out.is_challenge);
		__msg.Read(out __out.gameInfo);
		__msg.Read(out __out.hash);
		return ok;
	}
	/// <summary>
	/// Sixteen entries in ReadRef order, the four nested writes directly after timestamp.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktClanMemberBattleInfo __in)
	{
		__msg.Write(__in.timestamp);
		Write(__msg, __in.status);
		Write(__msg, __in.mode);
		Write(__msg, __in.teamDark);
		Write(__msg, __in.teamLight);
		__msg.Write(__in.invokerId);
		__msg.Write(__in.darkScore);
		__msg.Write(__in.lightScore);
		__msg.Write(__in.battleKey);
		__msg.Write(__in.ip);
		__msg.Write(__in.port);
		__msg.Write(__in.startTime);
		__msg.Write(__in.battledetail);
		__msg.Write(__in.is_challenge);
		__msg.Write(__in.gameInfo);
		__msg.Write(__in.hash);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktMatchingRequest __out)
	{
		__out = new PktMatchingRequest();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The two out reads, hash and time_stamp, open the record, and mode sits between usn and
	/// battle_key. Only usn and battle_key are checked.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktMatchingRequest __out)
	{
		bool ok = true;
		__msg.Read(out __out.hash);
		__msg.Read(out __out.time_stamp);
		__msg.Read(ref __out.current_version);
		if (!__msg.Read(ref __out.usn)) ok = false;
		Read(__msg, out __out.mode);
		if (!__msg.Read(ref __out.battle_key)) ok = false;
		__msg.Read(ref __out.deck_id);
		__msg.Read(ref __out.team);
		__msg.Read(ref __out.rematch_count);
		__msg.Read(ref __out.is_free_matching);
		return ok;
	}
	/// <summary>
	/// Writes in the same order; PktReMatchInfo reuses this as the first part of its layout.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktMatchingRequest __in)
	{
		__msg.Write(__in.hash);
		__msg.Write(__in.time_stamp);
		__msg.Write(__in.current_version);
		__msg.Write(__in.usn);
		Write(__msg, __in.mode);
		__msg.Write(__in.battle_key);
		__msg.Write(__in.deck_id);
		__msg.Write(__in.team);
		__msg.Write(__in.rematch_count);
		__msg.Write(__in.is_free_matching);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktMSLoginInfo __out)
	{
		__out = new PktMSLoginInfo();
		return ReadRef(__msg, __out);
	}
	public static bool ReadRef(Nettention.Proud.Message __msg, PktMSLoginInfo __out)
	{
		bool ok = true;
		Read(__msg, out __out.mode);
		__msg.Read(ref __out.deck_id);
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(out __out.nick);
		__msg.Read(ref __out.elo);
		__msg.Read(ref __out.faction);
		__msg.Read(ref __out.faction_level);
		__msg.Read(ref __out.ladder_rank);
		__msg.Read(ref __out.mental_point);
		Read(__msg, out __out.ai_match_type);
		__msg.Read(ref __out.tier_code);
		__msg.Read(ref __out.tier);
		__msg.Read(ref __out.leaderCardId);
		__msg.Read(ref __out.foil_id);
		__msg.Read(ref __out.card_point);
		Read(__msg, out __out.deckinfo);
		if (!__msg.Read(ref __out.clanNo)) ok = false;
		__msg.Read(ref __out.clanMemberGrade);
		__msg.Read(out __out.clanName);
		if (!__msg.Read(ref __out.battleKey)) ok = false;
		__msg.Read(ref __out.team);
		__msg.Read(ref __out.is_challenge);
		__msg.Read(ref __out.rematch_count);
		__msg.Read(ref __out.leader_trainind_idx);
		__msg.Read(ref __out.foil_training_id);
		Read(__msg, out __out.era_skill_list);
		__msg.Read(ref __out.is_free_matching);
		__msg.Read(ref __out.is_active_game);
		__msg.Read(ref __out.ai_point_delay);
		Read(__msg, out __out.era_group_skill_list);
		return ok;
	}
	/// <summary>
	/// Thirty entries in ReadRef order. era_skill_list and era_group_skill_list are separated by
	/// three scalar fields here, unlike PktMatchUserInfo, where they are adjacent.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktMSLoginInfo __in)
	{
		Write(__msg, __in.mode);
		__msg.Write(__in.deck_id);
		__msg.Write(__in.usn);
		__msg.Write(__in.nick);
		__msg.Write(__in.elo);
		__msg.Write(__in.faction);
		__msg.Write(__in.faction_level);
		__msg.Write(__in.ladder_rank);
		__msg.Write(__in.mental_point);
		Write(__msg, __in.ai_match_type);
		__msg.Write(__in.tier_code);
		__msg.Write(__in.tier);
		__msg.Write(__in.leaderCardId);
		__msg.Write(__in.foil_id);
		__msg.Write(__in.card_point);
		Write(__msg, __in.deckinfo);
		__msg.Write(__in.clanNo);
		__msg.Write(__in.clanMemberGrade);
		__msg.Write(__in.clanName);
		__msg.Write(__in.battleKey);
		__msg.Write(__in.team);
		__msg.Write(__in.is_challenge);
		__msg.Write(__in.rematch_count);
		__msg.Write(__in.leader_trainind_idx);
		__msg.Write(__in.foil_training_id);
		Write(__msg, __in.era_skill_list);
		__msg.Write(__in.is_free_matching);
		__msg.Write(__in.is_active_game);
		__msg.Write(__in.ai_point_delay);
		Write(__msg, __in.era_group_skill_list);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktAiLevelInfo __out)
	{
		__out = new PktAiLevelInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// usn is the only checked read; level and the nested deckinfo are not.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktAiLevelInfo __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(ref __out.level);
		Read(__msg, out __out.deckinfo);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktAiLevelInfo __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.level);
		Write(__msg, __in.deckinfo);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktSharingReplay __out)
	{
		__out = new PktSharingReplay();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// usn and timestamp are checked; the type and tier values between them and the three trailing
	/// out reads are not.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktSharingReplay __out)
	{
		bool ok = true;
		if (!__msg.Read(ref __out.usn)) ok = false;
		__msg.Read(out __out.nick);
		__msg.Read(ref __out.type);
		__msg.Read(ref __out.tier);
		if (!__msg.Read(ref __out.timestamp)) ok = false;
		__msg.Read(out __out.replay_id);
		__msg.Read(out __out.battleInfo);
		__msg.Read(out __out.sharingMsg);
		return ok;
	}
	public static void Write(Nettention.Proud.Message __msg, PktSharingReplay __in)
	{
		__msg.Write(__in.usn);
		__msg.Write(__in.nick);
		__msg.Write(__in.type);
		__msg.Write(__in.tier);
		__msg.Write(__in.timestamp);
		__msg.Write(__in.replay_id);
		__msg.Write(__in.battleInfo);
		__msg.Write(__in.sharingMsg);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktRequestCreateRoom __out)
	{
		__out = new PktRequestCreateRoom();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The two match modes and the two match lists are nested reads whose results are ignored.
	/// matchIndex and the four clan and battle key fields are checked, so a true result needs all
	/// five to be present.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktRequestCreateRoom __out)
	{
		bool ok = true;
		Read(__msg, out __out.managerMatchMode);
		Read(__msg, out __out.aiMatchType);
		if (!__msg.Read(ref __out.matchIndex)) ok = false;
		__msg.Read(out __out.uuid);
		__msg.Read(ref __out.stageId);
		__msg.Read(ref __out.resourceLevel);
		Read(__msg, out __out.darkMatchList);
		Read(__msg, out __out.lightMatchList);
		if (!__msg.Read(ref __out.darkClanNo)) ok = false;
		if (!__msg.Read(ref __out.darkBattleKey)) ok = false;
		if (!__msg.Read(ref __out.lightClanNo)) ok = false;
		if (!__msg.Read(ref __out.lightBattleKey)) ok = false;
		return ok;
	}
	/// <summary>
	/// Twelve entries in ReadRef order; the two match lists each bring their own count prefix.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktRequestCreateRoom __in)
	{
		Write(__msg, __in.managerMatchMode);
		Write(__msg, __in.aiMatchType);
		__msg.Write(__in.matchIndex);
		__msg.Write(__in.uuid);
		__msg.Write(__in.stageId);
		__msg.Write(__in.resourceLevel);
		Write(__msg, __in.darkMatchList);
		Write(__msg, __in.lightMatchList);
		__msg.Write(__in.darkClanNo);
		__msg.Write(__in.darkBattleKey);
		__msg.Write(__in.lightClanNo);
		__msg.Write(__in.lightBattleKey);
	}

	public static bool Read(Nettention.Proud.Message __msg, out PktReMatchInfo __out)
	{
		__out = new PktReMatchInfo();
		return ReadRef(__msg, __out);
	}
	/// <summary>
	/// The cast picks the PktMatchingRequest overload, so that record's ten fields come first, then
	/// IP and port. As with PktMatchingInfo, the base result is not used and ok stays true.
	/// </summary>
	public static bool ReadRef(Nettention.Proud.Message __msg, PktReMatchInfo __out)
	{
		bool ok = true;
		ReadRef(__msg, (PktMatchingRequest)__out);
		__msg.Read(out __out.matchingServerIP);
		__msg.Read(ref __out.matchingServerPort);
		return ok;
	}
	/// <summary>
	/// Writes the PktMatchingRequest part through the cast first, then the two server fields.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, PktReMatchInfo __in)
	{
		Write(__msg, (PktMatchingRequest)__in);
		__msg.Write(__in.matchingServerIP);
		__msg.Write(__in.matchingServerPort);
	}

	/// <summary>
	/// Every list reader follows this shape: read a ushort count, then decode that many records in
	/// order and append them. A count of 0 gives an empty but non-null list. The count read and the
	/// per-item results are not checked, so the method returns true once the loop ends.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktRoomUserRankingPoint> __out)
	{
		__out = new List<PktRoomUserRankingPoint>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			// This new instance is replaced by the out argument on the next line, which makes its
			// own instance; each element is a separate object.
			PktRoomUserRankingPoint item = new PktRoomUserRankingPoint();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// Writes Count as a ushort and then each element in list order. The cast keeps only the low 16
	/// bits: 70,000 items give a header of 4,464 while the loop still writes all 70,000, so the
	/// reader stops early. Keep lists at or below 65,535 items.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<PktRoomUserRankingPoint> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktRoomUserRankingPoint item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Same count-then-items shape as the ranking point list, here for PKtRankingInfo records; the
	/// method always returns true after the loop.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PKtRankingInfo> __out)
	{
		__out = new List<PKtRankingInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PKtRankingInfo item = new PKtRankingInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// Count is truncated to ushort before the records are written, as in every list writer here.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<PKtRankingInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PKtRankingInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Each element goes through the PktRoomUserInfo reader, so every entry needs its two fixed
	/// player_data slots.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktRoomUserInfo> __out)
	{
		__out = new List<PktRoomUserInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktRoomUserInfo item = new PktRoomUserInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// Each element passes through the PktRoomUserInfo writer, which throws if an entry's
	/// player_data has fewer than two slots.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<PktRoomUserInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktRoomUserInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Count, then each chat room user record in order; always true after the loop.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktChatRoomUserInfo> __out)
	{
		__out = new List<PktChatRoomUserInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktChatRoomUserInfo item = new PktChatRoomUserInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktChatRoomUserInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktChatRoomUserInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Reads up to 65,535 sKDA records; failures inside an element are not passed up.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<sKDA> __out)
	{
		__out = new List<sKDA>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			sKDA item = new sKDA();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<sKDA> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (sKDA item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Card list used by PktFirstPromotionReward; an empty list takes only the two-byte count.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktAddedCard> __out)
	{
		__out = new List<PktAddedCard>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktAddedCard item = new PktAddedCard();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktAddedCard> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktAddedCard item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Clan member records, each decoded with the PktClanMemberInfo reader.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktClanMemberInfo> __out)
	{
		__out = new List<PktClanMemberInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktClanMemberInfo item = new PktClanMemberInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktClanMemberInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktClanMemberInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Each element is a full battle record with its own nested lists, so one list can produce many
	/// levels of count-prefixed data.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktClanMemberBattleInfo> __out)
	{
		__out = new List<PktClanMemberBattleInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktClanMemberBattleInfo item = new PktClanMemberBattleInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktClanMemberBattleInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktClanMemberBattleInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Primitive lists check each element, unlike the record lists: the first failed byte returns
	/// false, leaving the list with the bytes read so far. For example, a count of 5 with only 3
	/// bytes left gives a 3-byte list and false.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<byte> __out)
	{
		__out = new List<byte>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			byte item = 0;
			if (!__msg.Read(ref item)) return false;
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// Each byte is written on its own after the ushort count, in list order.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<byte> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (byte item in __in)
		{
			__msg.Write(item);
		}
	}

	/// <summary>
	/// Record list with the usual count prefix; always true after the loop.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktRoomUserInfoForMatchingServer> __out)
	{
		__out = new List<PktRoomUserInfoForMatchingServer>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktRoomUserInfoForMatchingServer item = new PktRoomUserInfoForMatchingServer();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktRoomUserInfoForMatchingServer> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktRoomUserInfoForMatchingServer item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Level resource records, each read through its own reader in wire order.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktLevelResourceData> __out)
	{
		__out = new List<PktLevelResourceData>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktLevelResourceData item = new PktLevelResourceData();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktLevelResourceData> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktLevelResourceData item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Like the byte list, this returns false at the first long that cannot be read and keeps the
	/// values read before it.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<long> __out)
	{
		__out = new List<long>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			long item = 0L;
			if (!__msg.Read(ref item)) return false;
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// Writes the truncated count, then each long in list order.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<long> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (long item in __in)
		{
			__msg.Write(item);
		}
	}

	/// <summary>
	/// Stops with false at the first missing int; the earlier ints remain in the list.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<int> __out)
	{
		__out = new List<int>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			int item = 0;
			if (!__msg.Read(ref item)) return false;
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// Count, then each int in order.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<int> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (int item in __in)
		{
			__msg.Write(item);
		}
	}

	/// <summary>
	/// Each entry is decoded by the base Marshaler ByteArray helper; its result is not checked, so
	/// this returns true once count entries have been processed.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<Nettention.Proud.ByteArray> __out)
	{
		__out = new List<Nettention.Proud.ByteArray>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			Nettention.Proud.ByteArray item = new Nettention.Proud.ByteArray();
			Nettention.Proud.Marshaler.Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// The same base helper writes each array, which keeps the layout in step with the reader
	/// above.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<Nettention.Proud.ByteArray> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (Nettention.Proud.ByteArray item in __in)
		{
			Nettention.Proud.Marshaler.Write(__msg, item);
		}
	}

	/// <summary>
	/// Reconnect snapshots in the order they were written.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktReconnectData> __out)
	{
		__out = new List<PktReconnectData>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktReconnectData item = new PktReconnectData();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	/// <summary>
	/// Writes count, then each PktReconnectData through the sixteen-field writer.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, List<PktReconnectData> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktReconnectData item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Donation records; each one brings a nested donation type enum.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktCardDonationInfo> __out)
	{
		__out = new List<PktCardDonationInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktCardDonationInfo item = new PktCardDonationInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktCardDonationInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktCardDonationInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Battle record list; each element includes its pad_dummy field.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktLeaderBattleRecord> __out)
	{
		__out = new List<PktLeaderBattleRecord>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktLeaderBattleRecord item = new PktLeaderBattleRecord();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktLeaderBattleRecord> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktLeaderBattleRecord item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Simple match user records, each with nested deckinfo and mode.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktMatchUserSimpleInfo> __out)
	{
		__out = new List<PktMatchUserSimpleInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktMatchUserSimpleInfo item = new PktMatchUserSimpleInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktMatchUserSimpleInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktMatchUserSimpleInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Each element is a battle record followed by ReviveCoolTime.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktLeaderReconnectInfo> __out)
	{
		__out = new List<PktLeaderReconnectInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktLeaderReconnectInfo item = new PktLeaderReconnectInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktLeaderReconnectInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktLeaderReconnectInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Reads count key and value pairs, returning false at the first int that cannot be read.
	/// Dictionary.Add throws ArgumentException on a repeated key, so a message carrying key 5 twice
	/// raises an exception on the second pair instead of returning false.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out Dictionary<int, int> __out)
	{
		__out = new Dictionary<int, int>();
		ushort count;
		__msg.Read(out count);
		int key = 0, value = 0;
		for (int i = 0; i < count; i++)
		{
			if (!__msg.Read(ref key)) return false;
			if (!__msg.Read(ref value)) return false;
			__out.Add(key, value);
		}
		return true;
	}
	/// <summary>
	/// Pairs are written in the dictionary's enumeration order, which the collection does not
	/// guarantee. The reader does not depend on that order, because it rebuilds the same mapping.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, Dictionary<int, int> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (KeyValuePair<int, int> pair in __in)
		{
			__msg.Write(pair.Key);
			__msg.Write(pair.Value);
		}
	}

	/// <summary>
	/// Chat records in wire order; always true after the loop.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktChatInfo> __out)
	{
		__out = new List<PktChatInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktChatInfo item = new PktChatInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktChatInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktChatInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// The key read is checked, but the ByteArray read through the base helper is not. A repeated
	/// key throws from Add, as in the int dictionary.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out Dictionary<int, Nettention.Proud.ByteArray> __out)
	{
		__out = new Dictionary<int, Nettention.Proud.ByteArray>();
		ushort count = 0;
		__msg.Read(out count);
		Nettention.Proud.ByteArray value;
		int key = 0;
		for (int i = 0; i < count; i++)
		{
			value = new Nettention.Proud.ByteArray();
			if (!__msg.Read(ref key)) return false;
			Nettention.Proud.Marshaler.Read(__msg, out value);
			__out.Add(key, value);
		}
		return true;
	}
	/// <summary>
	/// Each pair is written as an int key followed by the base helper's encoding of the array.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, Dictionary<int, Nettention.Proud.ByteArray> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (KeyValuePair<int, Nettention.Proud.ByteArray> pair in __in)
		{
			__msg.Write(pair.Key);
			Nettention.Proud.Marshaler.Write(__msg, pair.Value);
		}
	}

	/// <summary>
	/// Battle info records, each with its own nested user list.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktBattleInfo> __out)
	{
		__out = new List<PktBattleInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktBattleInfo item = new PktBattleInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktBattleInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktBattleInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Each element is read as a full PktMatchUserInfo part followed by server IP and port.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktMatchingInfo> __out)
	{
		__out = new List<PktMatchingInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktMatchingInfo item = new PktMatchingInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktMatchingInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktMatchingInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Each element reads four fixed ten-element arrays; an element that fails partway is still
	/// added to the list.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktReconnectDataUpdateEntity> __out)
	{
		__out = new List<PktReconnectDataUpdateEntity>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktReconnectDataUpdateEntity item = new PktReconnectDataUpdateEntity();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktReconnectDataUpdateEntity> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktReconnectDataUpdateEntity item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Both strings of each pair are checked, and the first failure returns false. A repeated key
	/// throws from Add.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out Dictionary<string, string> __out)
	{
		__out = new Dictionary<string, string>();
		ushort count;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			string key;
			if (!__msg.Read(out key)) return false;
			string value;
			if (!__msg.Read(out value)) return false;
			__out.Add(key, value);
		}
		return true;
	}
	/// <summary>
	/// Writes key then value for each pair, after the truncated ushort count.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, Dictionary<string, string> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (KeyValuePair<string, string> pair in __in)
		{
			__msg.Write(pair.Key);
			__msg.Write(pair.Value);
		}
	}

	/// <summary>
	/// Donor records in wire order; always true after the loop.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktCardDonorInfo> __out)
	{
		__out = new List<PktCardDonorInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktCardDonorInfo item = new PktCardDonorInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktCardDonorInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktCardDonorInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Replay sharing records, each read with its eight-field reader.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktSharingReplay> __out)
	{
		__out = new List<PktSharingReplay>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktSharingReplay item = new PktSharingReplay();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktSharingReplay> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktSharingReplay item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Match user records, each with nested deckinfo and two era lists.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktMatchUserInfo> __out)
	{
		__out = new List<PktMatchUserInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktMatchUserInfo item = new PktMatchUserInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktMatchUserInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktMatchUserInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Room records, each with its password string and room_data value.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out List<PktRoomInfo> __out)
	{
		__out = new List<PktRoomInfo>();
		ushort count = 0;
		__msg.Read(out count);
		for (int i = 0; i < count; i++)
		{
			PktRoomInfo item = new PktRoomInfo();
			Read(__msg, out item);
			__out.Add(item);
		}
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, List<PktRoomInfo> __in)
	{
		ushort count = (ushort)__in.Count;
		__msg.Write(count);
		foreach (PktRoomInfo item in __in)
		{
			Write(__msg, item);
		}
	}

	/// <summary>
	/// Enums travel as a ushort. The fallback is set before the read so the out parameter has a
	/// value on failure. No range check is made: a wire value of 999 becomes (ePlayerDataIndex)999
	/// even when no member has that value.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out ePlayerDataIndex __out)
	{
		__out = ePlayerDataIndex.PDI_0;
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (ePlayerDataIndex)value;
		return true;
	}
	/// <summary>
	/// The cast to ushort keeps only 16 bits; in the default unchecked context an underlying value
	/// of 70,000 is sent as 4,464.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, ePlayerDataIndex __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// ErrorCode_Ok is the fallback when the ushort cannot be read; any value read is cast without
	/// checking.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eErrorCode __out)
	{
		__out = eErrorCode.ErrorCode_Ok;
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eErrorCode)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eErrorCode __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// default(ePacketVersion) is the enum's zero value, whether or not a named member has it.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out ePacketVersion __out)
	{
		__out = default(ePacketVersion);
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (ePacketVersion)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, ePacketVersion __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// Falls back to None on a failed read, otherwise casts the ushort as read.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eMatchMode __out)
	{
		__out = eMatchMode.None;
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eMatchMode)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eMatchMode __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// Same ushort encoding as the other enums; the fallback is None.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eAiMatchType __out)
	{
		__out = eAiMatchType.None;
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eAiMatchType)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eAiMatchType __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// None on failure; out-of-range numbers pass through unchanged.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eBattleStatus __out)
	{
		__out = eBattleStatus.None;
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eBattleStatus)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eBattleStatus __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// Uses the zero value as fallback, like ePacketVersion.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eClanBattleErrorCode __out)
	{
		__out = default(eClanBattleErrorCode);
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eClanBattleErrorCode)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eClanBattleErrorCode __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// Read by the PktChatInfo reader between timestamp and usn; the zero value is the fallback.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eChatType __out)
	{
		__out = default(eChatType);
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eChatType)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eChatType __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// Used by the donation record reader; the fallback is the zero value.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eCardDonationType __out)
	{
		__out = default(eCardDonationType);
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eCardDonationType)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eCardDonationType __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// BuddyStatus_Offline is the fallback when the ushort is missing.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eBuddyStatus __out)
	{
		__out = eBuddyStatus.BuddyStatus_Offline;
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eBuddyStatus)value;
		return true;
	}
	public static void Write(Nettention.Proud.Message __msg, eBuddyStatus __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}

	/// <summary>
	/// All is the fallback on a failed read; otherwise the ushort is cast as read.
	/// </summary>
	public static bool Read(Nettention.Proud.Message __msg, out eClanHistoryType __out)
	{
		__out = eClanHistoryType.All;
		ushort value = 0;
		if (!__msg.Read(out value)) return false;
		__out = (eClanHistoryType)value;
		return true;
	}
	/// <summary>
	/// Like every enum writer here, this sends exactly two bytes' worth of value through
	/// Message.Write.
	/// </summary>
	public static void Write(Nettention.Proud.Message __msg, eClanHistoryType __in)
	{
		ushort value = (ushort)__in;
		__msg.Write(value);
	}
};
