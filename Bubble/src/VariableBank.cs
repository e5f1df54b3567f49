/*
 * Holds shared game flags and counters as plain auto-properties with no logic. Each one starts at
 * its default: false for bools, 0 for ints and floats, Vector2.Zero for the vector and null for
 * the lists.
 */
using static MelraRel.Android.GameFramework.StateManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Bubble
{
	/// <summary>
	/// 這邊存放globle變數的地方                                                                                                                           
	/// </summary>
	public class VariableBank
	{
		/// <summary>
		/// 是否開始進入冰封區?
		/// </summary>
		public bool usingSaveMe { get; set; }

		public bool willOver { get; set; }

		public bool popupSaveTip{ get; set; }

		public int useSaveTime{ get; set; }

		public int needCoins { get; set; }

		public bool hasUsedSaveMe { get; set; }

		public int endlessMoveTime { get; set; }

		public Vector2 bubbleLayerPosition { get; set; }

		public bool loadHomePage { get; set; }
		public bool loadSencePage { get; set; }
		public bool loadLevelChoosePage { get; set; }
		public bool loadProPage { get; set; }
		public bool hasDeactivated {get; set;}
		/// <summary>
		/// Both lists start null, so code must assign them before adding items.
		/// </summary>
		public List<int> puzzleTakePro{ get; set; }
		public List<int> endlessTakePro{ get; set;}
		public float layerPositionY{get;set;}
		public bool goToStore{get;set;}
		public bool failedBack{get;set;}
		public bool saveMeUseCoin{get;set;}
		public bool refreshPage{get;set;}
	}
}
