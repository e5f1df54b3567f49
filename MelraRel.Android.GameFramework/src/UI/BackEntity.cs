/*
 * Mutable struct grouping a Type with a z-index, a popup flag, named parameters, a list of further
 * entries of the same kind and optional ad settings.
 */
namespace MelraRel.Android.GameFramework.UI
{
	using System;
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;

	using MelraRel.Android.GameFramework;

	public struct BackEntity
	{
		public Type Type;
		public int ZIndex;
		public bool IsPopup;
		public Dictionary<string, object> Parameters;
		/// <summary>
		/// Because BackEntity is a struct, entries are copied on assignment, but Parameters and
		/// BackEntities are references, so the copies share the same dictionary and list.
		/// </summary>
		public List<BackEntity> BackEntities;
		public bool? AdVisible;
		public int? AdWidth;
		public int? AdHeight;
		public Vector2? AdPosition;
		public int? AdZIndex;

		public BackEntity(Type type, int zIndex, bool isPopup,
			Dictionary<string, object> parameters, List<BackEntity> backEntities,
			bool? adVisible, int? adWidth, int? adHeight, Vector2? adPosition, int? adZIndex)
		{
			Type = type;
			ZIndex = zIndex;
			IsPopup = isPopup;
			Parameters = parameters;
			BackEntities = backEntities;
			AdVisible = adVisible;
			AdWidth = adWidth;
			AdHeight = adHeight;
			AdPosition = adPosition;
			AdZIndex = adZIndex;
		}
	}
}
