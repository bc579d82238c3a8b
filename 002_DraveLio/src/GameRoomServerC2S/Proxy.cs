/*
 * Builds and sends the client-to-server calls of the game room protocol through the ProudNet RMI
 * layer (Nettention.Proud). Each call comes as a pair of overloads, one taking a single HostID and
 * one taking an array. Each overload creates a fresh Message, copies the core's simple-packet
 * setting onto it, and writes a fixed RmiID from 3001 to 3030. It then appends the arguments in
 * parameter order and returns the result of the inherited RmiSend. The single-host overload wraps
 * its target in a one-element array, so both paths end in the same RmiSend call. The only shared
 * state is the base's core, which every send reads.
 */
using Nettention.Proud;

namespace GameRoomServerC2S
{
    /// <summary>
    /// Internal, so only code in this assembly can send through it. Every method dereferences
    /// base.core, so the proxy must be attached to a core before its first call.
    /// </summary>
    internal class Proxy : RmiProxy
    {
        public const string RmiName_LoginByHash = "";
        // parameter1 : processed hash string
        // parameter2 : usn(unique serial number)
        // parameter3 : nick
        // parameter4 : time stamp
        // parameter5 : client version
        // parameter6 : reconnect
        public bool LoginByHash( HostID remote, RmiContext rmiContext , string hash , long usn , string nick , string time_stamp , int current_version , int reconnect  )
        {    
            // A new Message is built on every call, so no buffer is reused between sends and one
            // call's arguments cannot leak into another message.
            Message msgToSend = new Message();
            // The mode is read from the core on each call rather than cached, so a change on the
            // core takes effect from the next message built here.
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            // 3001 is what identifies this call on the wire. It is repeated in the array overload
            // and again as the last RmiSend argument, and all three places must agree.
            RmiID _RmiID=(RmiID)3001;
            // The ID is written before any argument, so the body always starts with it and the
            // parameters follow it.
            msgToSend.Write(_RmiID);
            // Arguments are appended in signature order: the hash string, usn as a signed 64-bit
            // long, nick, time_stamp as a string, then current_version and reconnect as ints.
            // Swapping two writes or changing a type changes the byte layout that a reader of 3001
            // gets.
            Marshaler.Write(msgToSend , hash );
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , nick );
            Marshaler.Write(msgToSend , time_stamp );
            Marshaler.Write(msgToSend , current_version );
            Marshaler.Write(msgToSend , reconnect );
            // The lone remote becomes a one-element array so this overload shares RmiSend with the
            // array one. The bool returned is RmiSend's result, passed back unchanged.
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3001);
        }

        /// <summary>
        /// Writes the same bytes as the single-host overload but hands the caller's whole remotes
        /// array to one RmiSend call, so one message is built for all targets.
        /// </summary>
        public bool LoginByHash( HostID[] remotes, RmiContext rmiContext , string hash , long usn , string nick , string time_stamp , int current_version , int reconnect  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3001;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , hash );
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , nick );
            Marshaler.Write(msgToSend , time_stamp );
            Marshaler.Write(msgToSend , current_version );
            Marshaler.Write(msgToSend , reconnect );
            // The remotes array is passed through as given; this method does not check it for
            // nulls, duplicates or emptiness.
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3001);
        }
        
        public const string RmiName_LoginByWatch = "";
        // parameter1 : processed hash string
        // parameter2 : time stamp
        // parameter3 : client version
        // parameter4 : usn(unique id)
        // parameter5 : nick
        // parameter6 : target room number
        // parameter7 : target usn
        public bool LoginByWatch( HostID remote, RmiContext rmiContext , string hash , string time_stamp , int current_version , long usn , string nick , uint target_room_number , long target_usn  )
        {    
            // Fresh message for RmiID 3002, built the same way as the login above.
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3002;
            msgToSend.Write(_RmiID);
            // The field order differs from LoginByHash: here time_stamp and current_version come
            // before usn and nick. The two login messages therefore have different layouts even
            // though they share most field types.
            Marshaler.Write(msgToSend , hash );
            Marshaler.Write(msgToSend , time_stamp );
            Marshaler.Write(msgToSend , current_version );
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , nick );
            // target_room_number is written as an unsigned 32-bit value and target_usn as a signed
            // long, each with the Marshaler overload for its declared type.
            Marshaler.Write(msgToSend , target_room_number );
            Marshaler.Write(msgToSend , target_usn );
            // Sends RmiID 3002 to the single remote; the returned bool is whatever RmiSend
            // reports.
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3002);
        }

        /// <summary>
        /// Array form of LoginByWatch, with seven arguments in the same order as the single-host
        /// form.
        /// </summary>
        public bool LoginByWatch( HostID[] remotes, RmiContext rmiContext , string hash , string time_stamp , int current_version , long usn , string nick , uint target_room_number , long target_usn  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3002;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , hash );
            Marshaler.Write(msgToSend , time_stamp );
            Marshaler.Write(msgToSend , current_version );
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , nick );
            Marshaler.Write(msgToSend , target_room_number );
            Marshaler.Write(msgToSend , target_usn );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3002);
        }
        
        public const string RmiName_Demo_LoadingComplete = "";
        /// <summary>
        /// Carries no arguments, so the message body is only RmiID 3003 and the receiver learns
        /// nothing beyond which call arrived.
        /// </summary>
        public bool Demo_LoadingComplete( HostID remote, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3003;
            msgToSend.Write(_RmiID);
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3003);
        }

        /// <summary>
        /// Same empty body as the single-host version, sent through one RmiSend to every HostID in
        /// the caller's array.
        /// </summary>
        public bool Demo_LoadingComplete( HostID[] remotes, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3003;
            msgToSend.Write(_RmiID);
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3003);
        }
        
        public const string RmiName_AiCreateEntity = "";
        /// <summary>
        /// Writes RmiID 3004 followed by two ints, six floats and usn. That gives nine values after
        /// the ID, in exactly the order of the parameter list.
        /// </summary>
        public bool AiCreateEntity( HostID remote, RmiContext rmiContext , int int1 , int int2 , float float1 , float float2 , float float3 , float float4 , float float5 , float float6 , ulong usn  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3004;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , int1 );
            Marshaler.Write(msgToSend , int2 );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            Marshaler.Write(msgToSend , float4 );
            Marshaler.Write(msgToSend , float5 );
            Marshaler.Write(msgToSend , float6 );
            // usn is a ulong here, while the login calls use a signed long usn, so this value goes
            // through the unsigned 64-bit overload.
            Marshaler.Write(msgToSend , usn );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3004);
        }

        /// <summary>
        /// Array form of AiCreateEntity, with the same nine-value layout after RmiID 3004.
        /// </summary>
        public bool AiCreateEntity( HostID[] remotes, RmiContext rmiContext , int int1 , int int2 , float float1 , float float2 , float float3 , float float4 , float float5 , float float6 , ulong usn  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3004;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , int1 );
            Marshaler.Write(msgToSend , int2 );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            Marshaler.Write(msgToSend , float4 );
            Marshaler.Write(msgToSend , float5 );
            Marshaler.Write(msgToSend , float6 );
            Marshaler.Write(msgToSend , usn );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3004);
        }
        
        public const string RmiName_AiUpdateEntity = "";
        /// <summary>
        /// Sends RmiID 3005 with two ints followed by a ByteArray payload.
        /// </summary>
        public bool AiUpdateEntity( HostID remote, RmiContext rmiContext , int int1 , int int2 , ByteArray data  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3005;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , int1 );
            Marshaler.Write(msgToSend , int2 );
            // data is marshaled as one ByteArray value. Its contents are not read or checked here,
            // so whatever layout it holds is set by the caller.
            Marshaler.Write(msgToSend , data );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3005);
        }

        /// <summary>
        /// Array form of AiUpdateEntity; int1, int2 and then data, as in the single-host form.
        /// </summary>
        public bool AiUpdateEntity( HostID[] remotes, RmiContext rmiContext , int int1 , int int2 , ByteArray data  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3005;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , int1 );
            Marshaler.Write(msgToSend , int2 );
            Marshaler.Write(msgToSend , data );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3005);
        }
        
        public const string RmiName_AiDestroyEntity = "";
        /// <summary>
        /// The smallest argument layout in this class: RmiID 3006 plus one int.
        /// </summary>
        public bool AiDestroyEntity( HostID remote, RmiContext rmiContext , int int1  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3006;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , int1 );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3006);
        }

        /// <summary>
        /// Sends the same single-int body for RmiID 3006 to all hosts in remotes with one RmiSend.
        /// </summary>
        public bool AiDestroyEntity( HostID[] remotes, RmiContext rmiContext , int int1  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3006;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , int1 );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3006);
        }
        
        public const string RmiName_AiGoPosition = "";
        /// <summary>
        /// RmiID 3007 carries entityId, skillId, three floats and a trailing int3, so the three
        /// floats sit between two ints on the wire.
        /// </summary>
        public bool AiGoPosition( HostID remote, RmiContext rmiContext , int entityId , int skillId , float float1 , float float2 , float float3 , int int3  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3007;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , skillId );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            // int3 is written last, after the three floats. A reader must take the twelve bytes of
            // floats before reaching it.
            Marshaler.Write(msgToSend , int3 );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3007);
        }

        /// <summary>
        /// Array form of AiGoPosition, with the same six values in the same order.
        /// </summary>
        public bool AiGoPosition( HostID[] remotes, RmiContext rmiContext , int entityId , int skillId , float float1 , float float2 , float float3 , int int3  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3007;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , skillId );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            Marshaler.Write(msgToSend , int3 );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3007);
        }
        
        public const string RmiName_AiSetPosition = "";
        /// <summary>
        /// AiSetPosition and AiDeltaMove below write the same layout, one int and three floats.
        /// Only their RmiIDs, 3008 and 3009, tell the two calls apart.
        /// </summary>
        public bool AiSetPosition( HostID remote, RmiContext rmiContext , int entityId , float float1 , float float2 , float float3  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            // Changing this ID to 3009 would make the message identical to AiDeltaMove's.
            RmiID _RmiID=(RmiID)3008;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3008);
        }

        /// <summary>
        /// Array form of AiSetPosition: entityId and three floats under RmiID 3008.
        /// </summary>
        public bool AiSetPosition( HostID[] remotes, RmiContext rmiContext , int entityId , float float1 , float float2 , float float3  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3008;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3008);
        }
        
        public const string RmiName_AiDeltaMove = "";
        /// <summary>
        /// Same body layout as AiSetPosition but tagged 3009, so the ID is the only difference
        /// between the two messages.
        /// </summary>
        public bool AiDeltaMove( HostID remote, RmiContext rmiContext , int entityId , float float1 , float float2 , float float3  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3009;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3009);
        }

        /// <summary>
        /// Array form of AiDeltaMove; one RmiSend for all hosts in remotes.
        /// </summary>
        public bool AiDeltaMove( HostID[] remotes, RmiContext rmiContext , int entityId , float float1 , float float2 , float float3  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3009;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , float1 );
            Marshaler.Write(msgToSend , float2 );
            Marshaler.Write(msgToSend , float3 );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3009);
        }
        
        public const string RmiName_AiAttackToTarget = "";
        /// <summary>
        /// RmiID 3010 carries three ints in the order attackerId, defenderId, skillId. Swapping the
        /// first two arguments at a call site would not be caught by the types.
        /// </summary>
        public bool AiAttackToTarget( HostID remote, RmiContext rmiContext , int attackerId , int defenderId , int skillId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3010;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , attackerId );
            Marshaler.Write(msgToSend , defenderId );
            Marshaler.Write(msgToSend , skillId );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3010);
        }

        /// <summary>
        /// Array form of AiAttackToTarget with the same three-int body.
        /// </summary>
        public bool AiAttackToTarget( HostID[] remotes, RmiContext rmiContext , int attackerId , int defenderId , int skillId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3010;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , attackerId );
            Marshaler.Write(msgToSend , defenderId );
            Marshaler.Write(msgToSend , skillId );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3010);
        }
        
        public const string RmiName_AiSquadFormation = "";
        /// <summary>
        /// doFormation is an int, not a bool, so it is written as a full int next to leaderId under
        /// RmiID 3011.
        /// </summary>
        public bool AiSquadFormation( HostID remote, RmiContext rmiContext , int leaderId , int doFormation  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3011;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , leaderId );
            Marshaler.Write(msgToSend , doFormation );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3011);
        }

        /// <summary>
        /// Array form of AiSquadFormation; leaderId then doFormation.
        /// </summary>
        public bool AiSquadFormation( HostID[] remotes, RmiContext rmiContext , int leaderId , int doFormation  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3011;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , leaderId );
            Marshaler.Write(msgToSend , doFormation );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3011);
        }
        
        public const string RmiName_AiReviveEntity = "";
        /// <summary>
        /// AiReviveEntity and AiWakeupEntity both send a single entityId int. They are told apart
        /// only by RmiIDs 3012 and 3013.
        /// </summary>
        public bool AiReviveEntity( HostID remote, RmiContext rmiContext , int entityId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3012;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3012);
        }

        /// <summary>
        /// Array form of AiReviveEntity, sent under RmiID 3012.
        /// </summary>
        public bool AiReviveEntity( HostID[] remotes, RmiContext rmiContext , int entityId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3012;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3012);
        }
        
        public const string RmiName_AiWakeupEntity = "";
        /// <summary>
        /// Same one-int body as AiReviveEntity, but under RmiID 3013.
        /// </summary>
        public bool AiWakeupEntity( HostID remote, RmiContext rmiContext , int entityId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3013;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3013);
        }

        /// <summary>
        /// Array form of AiWakeupEntity.
        /// </summary>
        public bool AiWakeupEntity( HostID[] remotes, RmiContext rmiContext , int entityId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3013;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3013);
        }
        
        public const string RmiName_AiFinishSkillEntity = "";
        /// <summary>
        /// Two ints, entityId then skillId, under RmiID 3014. This layout matches AiPlayerSkillMode
        /// below apart from the ID.
        /// </summary>
        public bool AiFinishSkillEntity( HostID remote, RmiContext rmiContext , int entityId , int skillId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3014;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , skillId );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3014);
        }

        /// <summary>
        /// Array form of AiFinishSkillEntity.
        /// </summary>
        public bool AiFinishSkillEntity( HostID[] remotes, RmiContext rmiContext , int entityId , int skillId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3014;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , skillId );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3014);
        }
        
        public const string RmiName_AiPlayerSkillMode = "";
        /// <summary>
        /// entityId then castMode as two ints under RmiID 3015, the same shape as
        /// AiFinishSkillEntity.
        /// </summary>
        public bool AiPlayerSkillMode( HostID remote, RmiContext rmiContext , int entityId , int castMode  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3015;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , castMode );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3015);
        }

        /// <summary>
        /// Array form of AiPlayerSkillMode.
        /// </summary>
        public bool AiPlayerSkillMode( HostID[] remotes, RmiContext rmiContext , int entityId , int castMode  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3015;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , castMode );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3015);
        }
        
        public const string RmiName_UseSkill = "";
        /// <summary>
        /// skillId comes first here, then usedEntityId and targetId. AiGoPosition and
        /// AiFinishSkillEntity put the entity id before the skill id instead.
        /// </summary>
        public bool UseSkill( HostID remote, RmiContext rmiContext , int skillId , int usedEntityId , int targetId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3016;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , skillId );
            Marshaler.Write(msgToSend , usedEntityId );
            Marshaler.Write(msgToSend , targetId );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3016);
        }

        /// <summary>
        /// Array form of UseSkill, with three ints under RmiID 3016.
        /// </summary>
        public bool UseSkill( HostID[] remotes, RmiContext rmiContext , int skillId , int usedEntityId , int targetId  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3016;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , skillId );
            Marshaler.Write(msgToSend , usedEntityId );
            Marshaler.Write(msgToSend , targetId );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3016);
        }
        
        public const string RmiName_UsePositionSkill = "";
        /// <summary>
        /// RmiID 3017 carries skillId, usedEntityId, the three floats x, y and z, then
        /// isAutoPosition as an int rather than a bool.
        /// </summary>
        public bool UsePositionSkill( HostID remote, RmiContext rmiContext , int skillId , int usedEntityId , float x , float y , float z , int isAutoPosition  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3017;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , skillId );
            Marshaler.Write(msgToSend , usedEntityId );
            Marshaler.Write(msgToSend , x );
            Marshaler.Write(msgToSend , y );
            Marshaler.Write(msgToSend , z );
            // isAutoPosition is written last as a 32-bit int, after the floats.
            Marshaler.Write(msgToSend , isAutoPosition );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3017);
        }

        /// <summary>
        /// Array form of UsePositionSkill with the same six values.
        /// </summary>
        public bool UsePositionSkill( HostID[] remotes, RmiContext rmiContext , int skillId , int usedEntityId , float x , float y , float z , int isAutoPosition  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3017;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , skillId );
            Marshaler.Write(msgToSend , usedEntityId );
            Marshaler.Write(msgToSend , x );
            Marshaler.Write(msgToSend , y );
            Marshaler.Write(msgToSend , z );
            Marshaler.Write(msgToSend , isAutoPosition );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3017);
        }
        
        public const string RmiName_ActivateAiCard = "";
        /// <summary>
        /// ActivateAiCard, ActivatePlayerAiCard and ActivatePlayerAiControl all write a ulong usn
        /// followed by a bool. Their RmiIDs, 3018, 3019 and 3020, are what separate them.
        /// </summary>
        public bool ActivateAiCard( HostID remote, RmiContext rmiContext , ulong usn , bool onoff  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3018;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , usn );
            // onoff goes through the bool overload of Marshaler.Write, so its wire form is the
            // library's bool encoding rather than an int.
            Marshaler.Write(msgToSend , onoff );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3018);
        }

        /// <summary>
        /// Array form of ActivateAiCard.
        /// </summary>
        public bool ActivateAiCard( HostID[] remotes, RmiContext rmiContext , ulong usn , bool onoff  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3018;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , onoff );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3018);
        }
        
        public const string RmiName_ActivatePlayerAiCard = "";
        /// <summary>
        /// Same usn and onoff layout as ActivateAiCard, tagged 3019.
        /// </summary>
        public bool ActivatePlayerAiCard( HostID remote, RmiContext rmiContext , ulong usn , bool onoff  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3019;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , onoff );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3019);
        }

        /// <summary>
        /// Array form of ActivatePlayerAiCard.
        /// </summary>
        public bool ActivatePlayerAiCard( HostID[] remotes, RmiContext rmiContext , ulong usn , bool onoff  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3019;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , onoff );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3019);
        }
        
        public const string RmiName_ActivatePlayerAiControl = "";
        /// <summary>
        /// Same usn and onoff layout again, tagged 3020.
        /// </summary>
        public bool ActivatePlayerAiControl( HostID remote, RmiContext rmiContext , ulong usn , bool onoff  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3020;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , onoff );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3020);
        }

        /// <summary>
        /// Array form of ActivatePlayerAiControl.
        /// </summary>
        public bool ActivatePlayerAiControl( HostID[] remotes, RmiContext rmiContext , ulong usn , bool onoff  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3020;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , usn );
            Marshaler.Write(msgToSend , onoff );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3020);
        }
        
        public const string RmiName_ResultGood = "";
        /// <summary>
        /// Sends RmiID 3021 with one signed 64-bit uid.
        /// </summary>
        public bool ResultGood( HostID remote, RmiContext rmiContext , long uid  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3021;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , uid );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3021);
        }

        /// <summary>
        /// Array form of ResultGood.
        /// </summary>
        public bool ResultGood( HostID[] remotes, RmiContext rmiContext , long uid  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3021;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , uid );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3021);
        }
        
        public const string RmiName_PingAlarm = "";
        /// <summary>
        /// RmiID 3022 carries faction and entityId as ints, then the three floats x, y and z.
        /// </summary>
        public bool PingAlarm( HostID remote, RmiContext rmiContext , int faction , int entityId , float x , float y , float z  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3022;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , faction );
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , x );
            Marshaler.Write(msgToSend , y );
            Marshaler.Write(msgToSend , z );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3022);
        }

        /// <summary>
        /// Array form of PingAlarm, with five values in the same order.
        /// </summary>
        public bool PingAlarm( HostID[] remotes, RmiContext rmiContext , int faction , int entityId , float x , float y , float z  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3022;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , faction );
            Marshaler.Write(msgToSend , entityId );
            Marshaler.Write(msgToSend , x );
            Marshaler.Write(msgToSend , y );
            Marshaler.Write(msgToSend , z );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3022);
        }
        
        public const string RmiName_EmotionAlarm = "";
        /// <summary>
        /// One int, type, under RmiID 3023.
        /// </summary>
        public bool EmotionAlarm( HostID remote, RmiContext rmiContext , int type  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3023;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , type );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3023);
        }

        /// <summary>
        /// Array form of EmotionAlarm.
        /// </summary>
        public bool EmotionAlarm( HostID[] remotes, RmiContext rmiContext , int type  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3023;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , type );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3023);
        }
        
        public const string RmiName_IntroComplete = "";
        /// <summary>
        /// No arguments; the body is only RmiID 3024.
        /// </summary>
        public bool IntroComplete( HostID remote, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3024;
            msgToSend.Write(_RmiID);
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3024);
        }

        /// <summary>
        /// Array form of IntroComplete.
        /// </summary>
        public bool IntroComplete( HostID[] remotes, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3024;
            msgToSend.Write(_RmiID);
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3024);
        }
        
        public const string RmiName_Ping = "";
        /// <summary>
        /// RmiID 3025 carries a single int, clientKey, and nothing else.
        /// </summary>
        public bool Ping( HostID remote, RmiContext rmiContext , int clientKey  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3025;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , clientKey );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3025);
        }

        /// <summary>
        /// Array form of Ping.
        /// </summary>
        public bool Ping( HostID[] remotes, RmiContext rmiContext , int clientKey  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3025;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , clientKey );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3025);
        }
        
        public const string RmiName_RequestAllEntityList = "";
        /// <summary>
        /// RequestAllEntityList, GameRoomStatus, RequestGameOver and ReMatch_Request all send an
        /// empty body. Their RmiIDs, 3026 through 3029, are the only content.
        /// </summary>
        public bool RequestAllEntityList( HostID remote, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3026;
            msgToSend.Write(_RmiID);
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3026);
        }

        /// <summary>
        /// Array form of RequestAllEntityList.
        /// </summary>
        public bool RequestAllEntityList( HostID[] remotes, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3026;
            msgToSend.Write(_RmiID);
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3026);
        }
        
        public const string RmiName_GameRoomStatus = "";
        /// <summary>
        /// Empty body tagged 3027.
        /// </summary>
        public bool GameRoomStatus( HostID remote, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3027;
            msgToSend.Write(_RmiID);
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3027);
        }

        /// <summary>
        /// Array form of GameRoomStatus.
        /// </summary>
        public bool GameRoomStatus( HostID[] remotes, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3027;
            msgToSend.Write(_RmiID);
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3027);
        }
        
        public const string RmiName_RequestGameOver = "";
        /// <summary>
        /// Empty body tagged 3028.
        /// </summary>
        public bool RequestGameOver( HostID remote, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3028;
            msgToSend.Write(_RmiID);
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3028);
        }

        /// <summary>
        /// Array form of RequestGameOver.
        /// </summary>
        public bool RequestGameOver( HostID[] remotes, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3028;
            msgToSend.Write(_RmiID);
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3028);
        }
        
        public const string RmiName_ReMatch_Request = "";
        /// <summary>
        /// Empty body tagged 3029.
        /// </summary>
        public bool ReMatch_Request( HostID remote, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3029;
            msgToSend.Write(_RmiID);
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3029);
        }

        /// <summary>
        /// Array form of ReMatch_Request.
        /// </summary>
        public bool ReMatch_Request( HostID[] remotes, RmiContext rmiContext  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3029;
            msgToSend.Write(_RmiID);
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3029);
        }
        
        public const string RmiName_ReMatch_Response = "";
        /// <summary>
        /// Sends RmiID 3030 with one bool, isApply. This is the highest ID this class writes.
        /// </summary>
        public bool ReMatch_Response( HostID remote, RmiContext rmiContext , bool isApply  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3030;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , isApply );
            return RmiSend(new HostID[] { remote }, rmiContext, msgToSend, "" , (RmiID)3030);
        }

        /// <summary>
        /// Array form of ReMatch_Response.
        /// </summary>
        public bool ReMatch_Response( HostID[] remotes, RmiContext rmiContext , bool isApply  )
        {    
            Message msgToSend = new Message();
            msgToSend.SimplePacketMode = base.core.IsSimplePacketMode();
            RmiID _RmiID=(RmiID)3030;
            msgToSend.Write(_RmiID);
            Marshaler.Write(msgToSend , isApply );
            return RmiSend(remotes, rmiContext, msgToSend, "" , (RmiID)3030);
        }
        
        public const string RmiName_First = "";
        /// <summary>
        /// Returns the list held in GameRoomServerC2S.Common rather than building one from the IDs
        /// used above. Adding a new send here does not by itself change what this method reports.
        /// </summary>
        public override RmiID[] GetRmiIDList()
        {
            return GameRoomServerC2S.Common.RmiIDList;
        }

    }
}
