/*
 * Serializable set of inspector values for one layer's completion: its pivot, a sound, line and
 * end effects with their times, and a material curve.
 */
using System;
using UnityEngine;

namespace CollectionUI
{
	[Serializable]
	public struct ResourceItem
	{
		public Transform layerPivot;

		public AudioClip completeAudioClip;

		public GameObject completeLineEffect;

		public float completeLineTime;

		public AnimationCurve completeMaterialCurve;

		public GameObject completeEndEffect;

		public float completeEndTime;
	}
}
