/*
 * Static helpers for reading the pointer position, projecting it onto the ground, keeping a
 * rolling window of per-frame drag lengths, and measuring how far a point is from a horizontal or
 * vertical line.
 */
using SWFA.Port.PcControls;
using System.Collections.Generic;
using UnityEngine;

public class TouchHelper
{
	public static Vector2 StandardResolution = new Vector2(1920, 1080);

	public static Vector3 GetPosition()
	{
		// An overridden PC pointer takes priority over Input.mousePosition.
		if (PcPointer.Overridden)
		{
			return PcPointer.Position;
		}

		return Input.mousePosition;
	}

	public static Vector3 GetWorldPosition()
	{
		var ray = Camera.main.ScreenPointToRay(GetPosition());
		// Intersects the camera ray with the plane y = 0. Example: origin y 10 and direction y
		// -0.5 give origin + direction * 20, whose y is 0.
		return ray.origin - ray.direction * ray.origin.y / ray.direction.y;
	}

	/// <param name="Length">지난 frame 으로부터 이동 한 크기</param> 
	public static void AddedDraggLength(float Length, ref List<float> lengths)
	{
		// A window size of 0 or less disables recording. Otherwise the oldest length is dropped so
		// the list keeps the latest DragAddedFrame entries.
		if (MainSystem.config.DragAddedFrame > 0)
		{
			if (lengths.Count >= MainSystem.config.DragAddedFrame)
			{
				lengths.RemoveAt(0);
			}

			lengths.Add(Length);
		}
	}

	public static float GetDraggLength(ref List<float> lengths)
	{
		float value = 0f;
		for (int i = 0; i < lengths.Count; ++i)
		{
			value += lengths[i];
		}

		return value;
	}

	public static float GetLenght_FromLineToPoint(float startX, float startY, float endX, float endY, Vector2 touchPos)
	{
		return GetLenght_FromLineToPoint(new Vector2(startX, startY), new Vector2(endX, endY), touchPos);
	}

	/// <summary>
	/// 라인부터 터치 포인트까지 영역의 길이를 가져옵니다.
	/// x 와 y 좌표 중 같은 값에 대해서 적용 합니다.
	/// </summary>
	public static float GetLenght_FromLineToPoint(Vector2 startPos, Vector2 endPos, Vector2 touchPos)
	{
		float lenght = 0f;

		// Only vertical or horizontal lines are handled, and they are treated as unbounded.
		// Example: start (100,0), end (100,500), touch (130,900) gives 30. Any other line returns
		// 0.
		if (startPos.x == endPos.x)
		{
			lenght = GetLenght_FromPointToPoint(startPos.x, touchPos.y, touchPos);
		}
		else if (startPos.y == endPos.y)
		{
			lenght = GetLenght_FromPointToPoint(touchPos.x, startPos.y, touchPos);
		}

		return lenght;
	}

	public static float GetLenght_FromPointToPoint(float edgeX, float edgeY, Vector2 touchPos)
	{
		return GetLenght_FromPointToPoint(new Vector2(edgeX, edgeY), touchPos);
	}

	/// <summary>
	/// 영역 포인트부터 터치 포인트까지 영역의 길이를 가져옵니다.
	/// </summary>
	/// <param name="edgePos">영역 포인트</param>
	public static float GetLenght_FromPointToPoint(Vector2 edgePos, Vector2 touchPos)
	{
		return Vector2.Distance(edgePos, touchPos);
	}
}
