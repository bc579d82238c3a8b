using System.Collections;
using Nettention.Proud;
using UnityEngine;

/// <summary>
/// The recorders' packet sink: while a capture runs, each BeginPacket opens a packet stamped with
/// the milliseconds since StartCapture, and AddData appends to it, in the same entry layout the
/// replay parsers read back out of IngamePacketData. Outside a capture every call is dropped, so
/// a recorder may be driven before Record_Start or after Record_End without effect.
/// </summary>
public class PacketCapture : IngamePacketData
{
	private bool capturing;
	private bool packetOpen;

	/// <summary>
	/// A new capture drops the packets of the previous one.
	/// </summary>
	public void StartCapture()
	{
		ClearData();
		playStartTime = Time.realtimeSinceStartup;
		firstPlayDataOffset = 0;
		packetOpen = false;
		capturing = true;
	}

	/// <summary>
	/// The captured packets are kept until the next StartCapture.
	/// </summary>
	public void StopCapture()
	{
		capturing = false;
		packetOpen = false;
	}

	public void BeginPacket(DataType dataType)
	{
		if (!capturing)
		{
			return;
		}
		// The first play packet (DemoStartGame) marks where playback starts.
		if (dataType == DataType.DemoStartGame)
		{
			firstPlayDataOffset = GetDataCount();
		}
		// Opened first: Begin writes the type and time through the AddData overrides below.
		packetOpen = true;
		Begin(dataType, (int)((Time.realtimeSinceStartup - playStartTime) * 1000f));
	}

	public void EndPacket()
	{
		if (!packetOpen)
		{
			return;
		}
		End();
		packetOpen = false;
	}

	// Data outside an open packet belongs to no packet and is dropped.
	public override void AddData(byte value) { if (packetOpen) base.AddData(value); }
	public override void AddData(int value) { if (packetOpen) base.AddData(value); }
	public override void AddData(uint value) { if (packetOpen) base.AddData(value); }
	public override void AddData(long value) { if (packetOpen) base.AddData(value); }
	public override void AddData(float value) { if (packetOpen) base.AddData(value); }
	public override void AddData(double value) { if (packetOpen) base.AddData(value); }
	public override void AddData(IList value) { if (packetOpen) base.AddData(value); }
	public override void AddData(ByteArray value) { if (packetOpen) base.AddData(value); }
	public override void AddData(string value) { if (packetOpen) base.AddData(value); }
}
