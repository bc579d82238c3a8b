/*
 * Chooses a graphics tier and a target frame rate by comparing the device's CPU core count and
 * memory with thresholds in the Android section of MainSystem's config.
 */
using UnityEngine;

namespace GraphicsUtil
{
	public static class QualityUtil
	{
		public enum Graphic
		{
			High	= 0,
			Middle	= 1,
			Low		= 2,
		}

		public static Graphic CheckQuality()
		{
			// The CPU tier starts at Middle. A High entry raises it when the core count reaches
			// CpuCount, and a Low entry lowers it when the core count is at most CpuCount. Later
			// entries override earlier ones, and Middle entries are ignored.
			var resultA = Graphic.Middle;

			var config = MainSystem.config.CheckGraphicQuality;

			//	입력 순서로 판단이 완료되기 때문에 Type은 High -> Middle -> Low 순서로 정렬해야함
			for (int i = 0; i < config.Android.Length; i++)
			{
				var item = config.Android[i];
				switch (item.Type)
				{
					case Graphic.High:
					{
						if (SystemInfo.processorCount >= item.CpuCount)
						{
							resultA = Graphic.High;
						}
					}
					break;

					case Graphic.Low:
					{
						 if (SystemInfo.processorCount <= item.CpuCount)
						{
							resultA = Graphic.Low;
						}
					}
					break;
				}
			}

			// The memory tier starts at Low and stays there unless a High entry matches.
			var resultB = Graphic.Low;

			for (int i = 0; i < config.Android.Length; i++)
			{
				var item = config.Android[i];
				switch (item.Type)
				{
					case Graphic.High:
					{
						if (SystemInfo.systemMemorySize >= item.Memory)
						{
							resultB = Graphic.High;
						}
					}
					break;

					case Graphic.Low:
					{
						if (SystemInfo.systemMemorySize < item.Memory)
						{
							resultB = Graphic.Low;
						}
					}
					break;
				}
			}

			var finalQuality = resultA;
			// Higher enum values mean lower quality, so the worse tier wins: CPU High with memory
			// Low gives Low.
			if (resultA < resultB)
			{
				finalQuality = resultB;
			}

			return finalQuality;
		}

		public static int CheckTargetFrameRate()
		{
			var config = MainSystem.config.CheckTargetFrameRate;

			// Both thresholds must be met for 60.
			if (SystemInfo.processorCount >= config.Android.CpuCount && SystemInfo.systemMemorySize >= config.Android.Memory)
			{
				return 60;
			}

			return 30;

		}

	}
}
