/*
 * Serializable picture record: cache key, silhouette flag, URL and int width and height.
 */
using System;

namespace FriendsUI
{
	[Serializable]
	public struct ProfilePictureSourceNode
	{
		public string cache_key;

		public bool is_silhouette;

		public string url;

		public int width;

		public int height;
	}
}
