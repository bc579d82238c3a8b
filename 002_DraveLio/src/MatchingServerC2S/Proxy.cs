#pragma warning disable 1591

namespace MatchingServerC2S
{
	/// <summary>
	/// Stub class for RMI system.
	/// </summary>
	class Stub : global::Nettention.Proud.RmiStub
	{
		/// <summary>
		/// Reports the IDs this stub answers to by returning MatchingServerC2S.Common.RmiIDList.
		/// The switch in ProcessReceivedMessage is where those IDs are actually routed, so the list
		/// and the switch are edited together.
		/// </summary>
		public override global::Nettention.Proud.RmiID[] GetRmiIDList{get{return global::MatchingServerC2S.Common.RmiIDList;}}
		/// <summary>
		/// You may override this function if you want to define your own RMI invoking behavior.
		/// 이 함수는 PROUD에 정의된 기본 함수이다. 
		/// 만약 특별한 조작 순서가 필요하다면, 이것을 오버라이드하고 원하는 코드를 수행한다. 
		/// </summary>
		public override bool ProcessReceivedMessage( global::Nettention.Proud.ReceivedMessage pa, object hostTag )
		{
			// The sender is captured once here and handed to every handler as remote, so all
			// delegates see the same host ID that pa reported.
			global::Nettention.Proud.HostID remote = pa.RemoteHostID;
			if(remote == global::Nettention.Proud.HostID.HostID_None)
			{
				// A HostID_None sender only produces a warning; the method does not return, and
				// the message is still decoded and dispatched below.
				ShowUnknownHostIDWarning(remote);
			}

			// get the stream object that can be used for reading.
			global::Nettention.Proud.Message __msg = pa.ReadOnlyMessage;

			// Read offset backup for undo.
			int oldReadOffset = __msg.ReadOffset;

			// Read message type.
			global::Nettention.Proud.RmiID rmiID = global::Nettention.Proud.RmiID.RmiID_None;
			// Read fills rmiID and reports whether it succeeded. On failure the switch is skipped,
			// and control falls to the offset restore at the end of the method.
			bool castingResult = __msg.Read( ref rmiID );

			// Is this a supported message type? If so,
			if(castingResult==true)
			{
				// Each case is a fixed offset from RmiID_None. For example, an ID of
				// RmiID_None+7002 goes to ProcessReceivedMessage_MatchingChangeDeck, which then
				// reads a single int deck_id from the same message.
				switch(rmiID)
				{
				case global::Nettention.Proud.RmiID.RmiID_None+7001:
					ProcessReceivedMessage_MatchingRequest(__msg,pa,hostTag,remote);
					break;
				case global::Nettention.Proud.RmiID.RmiID_None+7002:
					ProcessReceivedMessage_MatchingChangeDeck(__msg,pa,hostTag,remote);
					break;
				case global::Nettention.Proud.RmiID.RmiID_None+7003:
					ProcessReceivedMessage_MatchingFreeMatchingOption(__msg,pa,hostTag,remote);
					break;
				case global::Nettention.Proud.RmiID.RmiID_None+7004:
					ProcessReceivedMessage_MatchingCancel(__msg,pa,hostTag,remote);
					break;
				case global::Nettention.Proud.RmiID.RmiID_None+7005:
					ProcessReceivedMessage_Ping(__msg,pa,hostTag,remote);
					break;
				case global::Nettention.Proud.RmiID.RmiID_None+7006:
					ProcessReceivedMessage_MessageResult(__msg,pa,hostTag,remote);
					break;
				case global::Nettention.Proud.RmiID.RmiID_None+7007:
					ProcessReceivedMessage_MatchingStatus(__msg,pa,hostTag,remote);
					break;
				case global::Nettention.Proud.RmiID.RmiID_None+7008:
					ProcessReceivedMessage_CheckServer(__msg,pa,hostTag,remote);
					break;
				// Any ID outside the eight cases is not consumed. The read offset goes back to its
				// value before the ID was read, and false tells the caller this stub did not
				// handle the message.
				default:
					// No message is supported. Undo reading.
					__msg.ReadOffset = oldReadOffset;
					return false;
				}
				// True is returned as soon as a handler method has run, even when the user
				// delegate returned false. That case shows up only as a not-implemented warning,
				// not in this return value.
				return true;
			}
	
			// Undo reading. 
			__msg.ReadOffset = oldReadOffset;
			// Reached only when the RMI ID itself could not be read; the offset has just been
			// restored, so the message is as it was on entry.
			return false;
		}

		/// <summary>
		/// Decodes one PktMatchingRequest argument and invokes the MatchingRequest delegate. Its
		/// steps are the template every handler below follows: build the context, read the
		/// arguments, post-check the read, notify, run the before hook, time the delegate, and run
		/// the after hook.
		/// </summary>
		void ProcessReceivedMessage_MatchingRequest( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			// The RmiContext copies the sender, relay flag, host tag, encryption mode and
			// compression mode from pa, so the delegate can see how the message arrived without
			// access to pa.
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			global::PktMatchingRequest requestInfo;

			// requestInfo is decoded through grmar.Read rather than Marshaler.Read, so its wire
			// layout is whatever that Read overload defines, and the sending side must write it
			// the same way.
			global::grmar.Read(__msg,out requestInfo);

			
			// Runs after every argument has been read and before any callback, passing the RMI
			// name so problems with the read can be reported against this message.
			core.PostCheckReadMessage(__msg,RmiName_MatchingRequest);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				// The argument is appended through its string conversion plus a trailing comma;
				// the string is built only when enableNotifyCallFromStub is set.
				__debugString = __debugString + requestInfo + ",";
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7001, RmiName_MatchingRequest, __debugString);
			}

			if(enableStubProfiling)
			{
				// The before summary carries the ID, name, sender and host tag but no time,
				// because it is sent before the stopwatch starts.
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7001; 
				__temp.rmiName = RmiName_MatchingRequest; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			// The start time is taken after the before hook, so that hook's own cost is not part
			// of elapsedTime; it is taken whether or not profiling is enabled.
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// The delegate's bool result means handled or not. The default delegate returns false,
			// which leads to ShowNotImplementedRmiWarning.
			if(!MatchingRequest(remote, rmiContext, requestInfo))
			{
				core.ShowNotImplementedRmiWarning(RmiName_MatchingRequest);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7001; 
				__temp.rmiName = RmiName_MatchingRequest; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				// Elapsed milliseconds are the current time minus the stopwatch. For example, a
				// start of 5000 and a reading of 5003 give 3, which includes the delegate and any
				// not-implemented warning.
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}
		
		/// <summary>
		/// Reads a single int deck_id and calls the MatchingChangeDeck delegate with it, using the
		/// same context, notify and profiling steps as the MatchingRequest handler.
		/// </summary>
		void ProcessReceivedMessage_MatchingChangeDeck( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			 int deck_id; 

				 // The argument must be read before PostCheckReadMessage, because that check looks
				 // at the message after all reads are done.
				 global::Nettention.Proud.Marshaler.Read(__msg,out deck_id); 

			
			core.PostCheckReadMessage(__msg,RmiName_MatchingChangeDeck);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				// With deck_id 3 the debug string becomes "3,", one comma-terminated entry per
				// argument.
				__debugString = __debugString + deck_id + ",";
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7002, RmiName_MatchingChangeDeck, __debugString);
			}

			if(enableStubProfiling)
			{
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7002; 
				__temp.rmiName = RmiName_MatchingChangeDeck; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// deck_id is passed through unchanged; any range check on it belongs to the delegate.
			if(!MatchingChangeDeck(remote, rmiContext, deck_id))
			{
				core.ShowNotImplementedRmiWarning(RmiName_MatchingChangeDeck);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7002; 
				__temp.rmiName = RmiName_MatchingChangeDeck; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}
		
		/// <summary>
		/// Reads one bool, is_free_matching, and calls the MatchingFreeMatchingOption delegate with
		/// it.
		/// </summary>
		void ProcessReceivedMessage_MatchingFreeMatchingOption( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			 bool is_free_matching; 

				 global::Nettention.Proud.Marshaler.Read(__msg,out is_free_matching); 

			
			core.PostCheckReadMessage(__msg,RmiName_MatchingFreeMatchingOption);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				// A bool argument appends as its .NET string form, so true yields "True,".
				__debugString = __debugString + is_free_matching + ",";
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7003, RmiName_MatchingFreeMatchingOption, __debugString);
			}

			if(enableStubProfiling)
			{
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7003; 
				__temp.rmiName = RmiName_MatchingFreeMatchingOption; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!MatchingFreeMatchingOption(remote, rmiContext, is_free_matching))
			{
				core.ShowNotImplementedRmiWarning(RmiName_MatchingFreeMatchingOption);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7003; 
				__temp.rmiName = RmiName_MatchingFreeMatchingOption; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}
		
		/// <summary>
		/// MatchingCancel carries no arguments, so nothing is read before the post-read check, and
		/// the delegate receives only remote and rmiContext.
		/// </summary>
		void ProcessReceivedMessage_MatchingCancel( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			
			core.PostCheckReadMessage(__msg,RmiName_MatchingCancel);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				// With no arguments the debug string stays empty, but the call is still reported
				// under its ID and name.
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7004, RmiName_MatchingCancel, __debugString);
			}

			if(enableStubProfiling)
			{
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7004; 
				__temp.rmiName = RmiName_MatchingCancel; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// The default delegate returns false here too, so an unassigned MatchingCancel shows
			// the not-implemented warning on each cancel message.
			if(!MatchingCancel(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning(RmiName_MatchingCancel);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7004; 
				__temp.rmiName = RmiName_MatchingCancel; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}
		
		/// <summary>
		/// Reads one int clientKey and passes it to the Ping delegate; the stub itself sends
		/// nothing back.
		/// </summary>
		void ProcessReceivedMessage_Ping( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			 int clientKey; 

				 global::Nettention.Proud.Marshaler.Read(__msg,out clientKey); 

			
			core.PostCheckReadMessage(__msg,RmiName_Ping);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				// The clientKey value appears in the debug string. For example, a key of 42
				// produces "42,".
				__debugString = __debugString + clientKey + ",";
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7005, RmiName_Ping, __debugString);
			}

			if(enableStubProfiling)
			{
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7005; 
				__temp.rmiName = RmiName_Ping; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!Ping(remote, rmiContext, clientKey))
			{
				core.ShowNotImplementedRmiWarning(RmiName_Ping);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7005; 
				__temp.rmiName = RmiName_Ping; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}
		
		/// <summary>
		/// Reads one int msgType and hands it to the MessageResult delegate as is; the stub does
		/// not check which values are meaningful.
		/// </summary>
		void ProcessReceivedMessage_MessageResult( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			 int msgType; 

				 global::Nettention.Proud.Marshaler.Read(__msg,out msgType); 

			
			core.PostCheckReadMessage(__msg,RmiName_MessageResult);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				__debugString = __debugString + msgType + ",";
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7006, RmiName_MessageResult, __debugString);
			}

			if(enableStubProfiling)
			{
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7006; 
				__temp.rmiName = RmiName_MessageResult; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// Whatever msgType arrived, including negative values, reaches the delegate unchanged.
			if(!MessageResult(remote, rmiContext, msgType))
			{
				core.ShowNotImplementedRmiWarning(RmiName_MessageResult);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7006; 
				__temp.rmiName = RmiName_MessageResult; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}
		
		/// <summary>
		/// MatchingStatus has no arguments; apart from the ID, name and timing, it works like the
		/// MatchingCancel handler.
		/// </summary>
		void ProcessReceivedMessage_MatchingStatus( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			
			core.PostCheckReadMessage(__msg,RmiName_MatchingStatus);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7007, RmiName_MatchingStatus, __debugString);
			}

			if(enableStubProfiling)
			{
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7007; 
				__temp.rmiName = RmiName_MatchingStatus; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// Only remote and rmiContext are passed, so anything the delegate needs about the
			// sender must come from them.
			if(!MatchingStatus(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning(RmiName_MatchingStatus);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7007; 
				__temp.rmiName = RmiName_MatchingStatus; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}
		
		/// <summary>
		/// Reads two arguments in a fixed order, first clientKey as int and then isRetry as bool,
		/// and calls the CheckServer delegate. The sender must write them in that same order or
		/// both values are misread.
		/// </summary>
		void ProcessReceivedMessage_CheckServer( global::Nettention.Proud.Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, global::Nettention.Proud.HostID remote )
		{
			global::Nettention.Proud.RmiContext rmiContext = new global::Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			 int clientKey; 

				 global::Nettention.Proud.Marshaler.Read(__msg,out clientKey); 
			 bool isRetry; 

				 // This read starts where the clientKey read stopped, so moving it above the int
				 // read would decode the wrong bytes.
				 global::Nettention.Proud.Marshaler.Read(__msg,out isRetry); 

			
			core.PostCheckReadMessage(__msg,RmiName_CheckServer);

			
			if( enableNotifyCallFromStub )
			{
				string __debugString = "";
				__debugString = __debugString + clientKey + ",";
				// Arguments are appended in read order. For example, clientKey 7 and isRetry false
				// give "7,False,".
				__debugString = __debugString + isRetry + ",";
				NotifyCallFromStub(global::Nettention.Proud.RmiID.RmiID_None+7008, RmiName_CheckServer, __debugString);
			}

			if(enableStubProfiling)
			{
				global::Nettention.Proud.BeforeRmiSummary __temp = new global::Nettention.Proud.BeforeRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7008; 
				__temp.rmiName = RmiName_CheckServer; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				BeforeRmiInvocation( __temp ); 
			}
			long __stopWatch = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// Both decoded values go to the delegate in the same order they were read from the
			// message.
			if(!CheckServer(remote, rmiContext, clientKey, isRetry))
			{
				core.ShowNotImplementedRmiWarning(RmiName_CheckServer);
			}
			if(enableStubProfiling)
			{
				global::Nettention.Proud.AfterRmiSummary __temp = new global::Nettention.Proud.AfterRmiSummary();
				__temp.rmiID = global::Nettention.Proud.RmiID.RmiID_None+7008; 
				__temp.rmiName = RmiName_CheckServer; 
				__temp.hostID = remote;
				__temp.hostTag = hostTag;
				__temp.elapsedTime = global::Nettention.Proud.PreciseCurrentTime.GetTimeMs()-__stopWatch; 
				AfterRmiInvocation( __temp ); 
			}

		}


		#region Optional hooking support for profiling 
		/// <summary>
		/// The profiling hooks start as empty delegates, so enableStubProfiling can be switched on
		/// without assigning them; they are called only while that flag is set.
		/// </summary>
		public global::Nettention.Proud.RmiStub.AfterRmiInvocationDelegate AfterRmiInvocation = delegate (global::Nettention.Proud.AfterRmiSummary summary) {  };
		/// <summary>
		/// Assigning this replaces the empty default and receives a BeforeRmiSummary for every
		/// dispatched message while profiling is on.
		/// </summary>
		public global::Nettention.Proud.RmiStub.BeforeRmiInvocationDelegate BeforeRmiInvocation = delegate (global::Nettention.Proud.BeforeRmiSummary summary) {  };
		#endregion
		#region Delegate definition and RMI function pointers.
		/// <summary>
		/// Each delegate type takes the sender, the context built from the received message and the
		/// decoded arguments, and returns true when the application handled the call.
		/// </summary>
		public delegate bool MatchingRequestDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext, global::PktMatchingRequest requestInfo );
		/// <summary>
		/// Every handler field defaults to a delegate that returns false. Until it is reassigned,
		/// each matching message triggers ShowNotImplementedRmiWarning.
		/// </summary>
		public MatchingRequestDelegate MatchingRequest = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext, global::PktMatchingRequest requestInfo ) { return false; };
		public delegate bool MatchingChangeDeckDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int deck_id );
		public MatchingChangeDeckDelegate MatchingChangeDeck = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int deck_id ) { return false; };
		public delegate bool MatchingFreeMatchingOptionDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  bool is_free_matching );
		public MatchingFreeMatchingOptionDelegate MatchingFreeMatchingOption = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  bool is_free_matching ) { return false; };
		public delegate bool MatchingCancelDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext );
		public MatchingCancelDelegate MatchingCancel = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext ) { return false; };
		public delegate bool PingDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int clientKey );
		public PingDelegate Ping = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int clientKey ) { return false; };
		public delegate bool MessageResultDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int msgType );
		public MessageResultDelegate MessageResult = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int msgType ) { return false; };
		public delegate bool MatchingStatusDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext );
		public MatchingStatusDelegate MatchingStatus = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext ) { return false; };
		public delegate bool CheckServerDelegate(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int clientKey,  bool isRetry );
		/// <summary>
		/// CheckServer takes clientKey and isRetry in the same order the stub reads them from the
		/// message.
		/// </summary>
		public CheckServerDelegate CheckServer = delegate (global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext,  int clientKey,  bool isRetry ) { return false; };

		
		
		#region RMI name string constants.
	
	 
		/// <summary>
		/// The RmiName constants are passed as the rmiName to PostCheckReadMessage,
		/// NotifyCallFromStub, the profiling summaries and the not-implemented warning.
		/// </summary>
		public const string RmiName_MatchingRequest = "";

		
	
	 
		public const string RmiName_MatchingChangeDeck = "";

		
	
	 
		public const string RmiName_MatchingFreeMatchingOption = "";

		
	
	 
		public const string RmiName_MatchingCancel = "";

		
	
	 
		public const string RmiName_Ping = "";

		
	
	 
		public const string RmiName_MessageResult = "";

		
	
	 
		public const string RmiName_MatchingStatus = "";

		
	
	 
		public const string RmiName_CheckServer = "";
		public const string RmiName_First = "";

				
		#endregion

		
		#endregion

	}
}




namespace ManagerServerC2C
{

	/// <summary>
  	/// This is the common class of both stub and proxy.
	/// </summary>
	class Common
	{
		#region RMI ID definition

		
	
		/// <summary>
		/// ManagerServerC2C IDs are explicit numbers cast to RmiID, running consecutively from
		/// 10001 to 10028. Changing one changes which message that number selects on the wire.
		/// </summary>
		public const global::Nettention.Proud.RmiID LoginToManagerServer = (global::Nettention.Proud.RmiID)10001;
	
		public const global::Nettention.Proud.RmiID Ping = (global::Nettention.Proud.RmiID)10002;
	
		public const global::Nettention.Proud.RmiID Pong = (global::Nettention.Proud.RmiID)10003;
	
		/// <summary>
		/// This MatchingRequest is a separate constant in another namespace, with its own value; it
		/// is not the RmiID_None+7001 ID that the stub above dispatches.
		/// </summary>
		public const global::Nettention.Proud.RmiID MatchingRequest = (global::Nettention.Proud.RmiID)10004;
	
		public const global::Nettention.Proud.RmiID MatchingResult = (global::Nettention.Proud.RmiID)10005;
	
		public const global::Nettention.Proud.RmiID ChangeDeck = (global::Nettention.Proud.RmiID)10006;
	
		public const global::Nettention.Proud.RmiID ChangeDeckResult = (global::Nettention.Proud.RmiID)10007;
	
		public const global::Nettention.Proud.RmiID FreeMatchingOption = (global::Nettention.Proud.RmiID)10008;
	
		public const global::Nettention.Proud.RmiID FreeMatchingOptionResult = (global::Nettention.Proud.RmiID)10009;
	
		public const global::Nettention.Proud.RmiID CloseUserListToMatchingServer = (global::Nettention.Proud.RmiID)10010;
	
		public const global::Nettention.Proud.RmiID RequestCreateRoom = (global::Nettention.Proud.RmiID)10011;
	
		public const global::Nettention.Proud.RmiID CreateRoomResult = (global::Nettention.Proud.RmiID)10012;
	
		public const global::Nettention.Proud.RmiID PVPServerInfo = (global::Nettention.Proud.RmiID)10013;
	
		/// <summary>
		/// Like MatchingRequest, MatchingCancel shares only its name with the stub's handler of the
		/// same name; its ID is a separate constant.
		/// </summary>
		public const global::Nettention.Proud.RmiID MatchingCancel = (global::Nettention.Proud.RmiID)10014;
	
		public const global::Nettention.Proud.RmiID MatchingCancelResult = (global::Nettention.Proud.RmiID)10015;
	
		public const global::Nettention.Proud.RmiID MyRoomList = (global::Nettention.Proud.RmiID)10016;
	
		public const global::Nettention.Proud.RmiID RemoveMatch = (global::Nettention.Proud.RmiID)10017;
	
		public const global::Nettention.Proud.RmiID RequestFindUser = (global::Nettention.Proud.RmiID)10018;
	
		public const global::Nettention.Proud.RmiID ResultFindUser = (global::Nettention.Proud.RmiID)10019;
	
		public const global::Nettention.Proud.RmiID RemoveUser = (global::Nettention.Proud.RmiID)10020;
	
		public const global::Nettention.Proud.RmiID ClientLeaveFromMatchingServer = (global::Nettention.Proud.RmiID)10021;
	
		public const global::Nettention.Proud.RmiID MatchingStatus = (global::Nettention.Proud.RmiID)10022;
	
		public const global::Nettention.Proud.RmiID RegionUserCountToMatchingServer = (global::Nettention.Proud.RmiID)10023;
	
		public const global::Nettention.Proud.RmiID MatchingCanceled = (global::Nettention.Proud.RmiID)10024;
	
		public const global::Nettention.Proud.RmiID RequestP2PSessionCount = (global::Nettention.Proud.RmiID)10025;
	
		public const global::Nettention.Proud.RmiID ResultP2PSessionCount = (global::Nettention.Proud.RmiID)10026;
	
		public const global::Nettention.Proud.RmiID PvpServerManagement = (global::Nettention.Proud.RmiID)10027;
	
		public const global::Nettention.Proud.RmiID ModeExpire = (global::Nettention.Proud.RmiID)10028;

		/// <summary>
		/// A static array shared by every user of this class. A stub returns such a list from
		/// GetRmiIDList, as the stub above does with MatchingServerC2S.Common.RmiIDList.
		/// </summary>
		public static global::Nettention.Proud.RmiID[] RmiIDList;		
		#endregion
	}
}
#pragma warning restore 1591
