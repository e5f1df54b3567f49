/*
 * Places the fired bubble into the bubble grid after it hits a grid bubble, and can then drop
 * bubbles that should fall. AddNewBubble takes a direction index from 0 to 5. Using the parity of
 * the hit bubble's gridX and the edges of the grid, it tries neighbouring cells in a fixed order.
 * The first empty one gets a new BubbleSprite of checkBubble.kind, stored in ExsitBubble and
 * attached to BubbleLayer. If hitCoinBubble is set, CheckFallBobble's result moves bubbles from
 * ExsitBubble into FallList. RetryAddNewBubble works out the index itself with Correctionbits and
 * then calls AddNewBubble.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;

using Newtonsoft.Json.Linq;

using Bubble.Sprites;



namespace Bubble.Screens
{
	/// <summary>
	/// 遊戲畫面
	/// </summary>
	public partial class LevelGameScreen : GameScreenObj
	{
		/// <summary>
		/// Puts the shot bubble into the grid next to collisionBubbleSprite. checkBubble (its kind)
		/// and collisionBubbleSprite (its gridX/gridY) must both be set before the call.
		/// ExsitBubble is indexed [gridX][gridY], and gridY is bounded by GRID_X_SIZE. A gridX + 1
		/// neighbour is only tried when gridX &lt; 29. Within each case at most one cell is filled,
		/// and an occupied cell is never overwritten. If every candidate is taken, or index is
		/// outside 0–5, nothing is placed and newBubble keeps its previous value.
		/// </summary>
		private void AddNewBubble(int index)
		{
			// Used only by the fall loop after the switch, to hold a fallen bubble's grid
			// coordinates.
			int i, j;

			// Each case tries a first-choice cell and sometimes one or two fallbacks. Which cells
			// they are depends on whether gridX is odd or even, because the neighbour offsets
			// differ between odd and even gridX.
			switch (index)
			{
				case 0://偶數左上
					// Odd gridX is always at least 1, so gridX - 1 is a valid column here without
					// a separate check.
					if (collisionBubbleSprite.gridX % 2 != 0)
					{
						// The (gridX, gridY - 1) fallback needs gridY > 0. At gridY == 0 only the
						// single candidate in the else branch is tried.
						if (collisionBubbleSprite.gridY > 0)
						{
							// Example: a hit bubble at (3,5) tries (2,5) first. If (2,5) is taken
							// it tries (3,4), and if both are taken nothing is placed.
							if (ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY] == null)
							{
								// The instance stored in the grid is the one attached to
								// BubbleLayer, so later grid changes act on what the layer holds.
								ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
								// newBubble is a second BubbleSprite with the same kind and cell,
								// not the grid instance. Changes to one do not affect the other.
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
								// Attaching the grid instance to the layer makes the placed bubble
								// part of BubbleLayer's children. Without this step the bubble
								// would be in the grid but not in the layer.
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY]);
							}
							else if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]);
							}
						}
						else
						{
							// Top edge (gridY == 0) with odd gridX: only (gridX - 1, 0) is tried.
							// It has no fallback because gridY - 1 does not exist.
							if (ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY]);
							}
						}
					}
					else if (collisionBubbleSprite.gridX >= 1 && collisionBubbleSprite.gridY >= 1)
					{
						// Even gridX: the only candidate is (gridX - 1, gridY - 1). Example: a hit
						// at (4,5) tries (3,4). When gridX or gridY is 0 the outer check fails and
						// this case places nothing.
						if (ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY - 1] == null)
						{
							ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY - 1]
								= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY - 1);
							newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY - 1);
							BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY - 1]);

						}
					}
					// Control reaches here whether or not a cell was filled. The hitCoinBubble
					// step below runs in both situations.
					break;
				case 1://偶數左下

					// Odd gridX: the first choice is one column down-left in gridY, (gridX - 1,
					// gridY + 1).
					if (collisionBubbleSprite.gridX % 2 != 0)
					{
						// gridY up to GRID_X_SIZE - 2 leaves room for gridY + 1.
						if (collisionBubbleSprite.gridY <= GRID_X_SIZE - 2)
						{
							// Example with odd gridX 3 and gridY 2: (2,3) is tried first.
							if (ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY + 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY + 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY + 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY + 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY + 1);
							}
							else if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
							{
								// Fallback (gridX, gridY + 1). It is reached only when the first
								// choice is occupied and gridY < GRID_X_SIZE - 2, so gridY exactly
								// GRID_X_SIZE - 2 gets no fallback.
								if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
								}
							}
						}
						else
						{
							// Reached when gridY > GRID_X_SIZE - 2. The same (gridX - 1, gridY +
							// 1) cell is tried here, with no fallback.
							if (ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY + 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY + 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY + 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY + 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY + 1);
							}
						}
					}
					else if (collisionBubbleSprite.gridX >= 1 && collisionBubbleSprite.gridY < GRID_X_SIZE - 1)
					{
						// Even gridX with gridX >= 1 and gridY < GRID_X_SIZE - 1: the single
						// candidate is (gridX - 1, gridY). Example: a hit at (4,2) tries (3,2).
						if (ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY] == null)
						{
							ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY]
								= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
							BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX - 1][collisionBubbleSprite.gridY]);
							newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX - 1, collisionBubbleSprite.gridY);
						}
					}
					break;
				case 2://偶數下
					// This case does not branch on parity at first. Parity only matters for the
					// gridX + 1 fallback below.
					if (collisionBubbleSprite.gridY > 0)
					{
						// First choice is (gridX, gridY - 1), which needs gridY > 0.
						if (collisionBubbleSprite.gridY < GRID_X_SIZE)
						{
							// Example: a hit at (6,3) tries (6,2).
							if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
							}
							else if (collisionBubbleSprite.gridX < 29)
							{
								// Even gridX falls back to (gridX + 1, gridY - 1) and odd gridX to
								// (gridX + 1, gridY). This is the same odd/even offset difference
								// as in the other cases.
								if (collisionBubbleSprite.gridX % 2 == 0)
								{
									// Example: a hit at (6,3) with (6,2) occupied tries (7,2).
									if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1] == null)
									{
										ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]
											= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
										BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]);
										newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
									}
								}
								else
								{
									// Example: a hit at (5,3) with (5,2) occupied tries (6,3).
									if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
									{
										ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
											= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
										BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
										newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
									}
								}
							}
						}
					}
					else
					{
						// Top edge (gridY == 0): gridY - 1 is not available, so only (gridX + 1,
						// 0) is tried, and only when gridX < 29.
						if (collisionBubbleSprite.gridX < 29)
						{
							// Example: a hit at (4,0) tries (5,0).
							if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
							}
						}
					}
					break;

				case 3://奇數右下
					// Odd gridX prefers (gridX, gridY + 1). The fallback, or the only candidate
					// near the gridY limit, is (gridX + 1, gridY + 1).
					if (collisionBubbleSprite.gridX % 2 != 0)
					{
						// Below GRID_X_SIZE - 2 both the same-column cell and the diagonal can be
						// tried.
						if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
						{
							// Example: a hit at (3,4) tries (3,5) first, then (4,5) if gridX < 29.
							if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
							}
							else if (collisionBubbleSprite.gridX < 29)
							{
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
								}
							}
						}
						else
						{
							// Near the gridY limit only the diagonal (gridX + 1, gridY + 1) is
							// considered, and only when gridX < 29.
							if (collisionBubbleSprite.gridX < 29)
							{
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
								}
							}
						}
					}
					else
					{
						// Even gridX uses a one-larger gridY limit (GRID_X_SIZE - 1) than the odd
						// branch.
						if (collisionBubbleSprite.gridY < GRID_X_SIZE - 1)
						{
							// Example: a hit at (4,4) tries (4,5), then (5,4).
							if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
							}
							else if (collisionBubbleSprite.gridX < 29)
							{
								// Even-gridX fallback stays on the same gridY in the next column.
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								}
							}
						}
						else
						{
							// At the gridY limit with even gridX, the only candidate is (gridX +
							// 1, gridY - 1).
							if (collisionBubbleSprite.gridX < 29)
							{
								// Example: a hit at (4, GRID_X_SIZE - 1) tries (5, GRID_X_SIZE -
								// 2).
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
								}
							}
						}
					}
					break;

				case 4://奇數右上
					// For odd gridX the column check comes first. Without a next column (gridX >=
					// 29) only (gridX, gridY - 1) remains.
					if (collisionBubbleSprite.gridX % 2 != 0)
					{
						// With a next column the order is (gridX + 1, gridY), then (gridX, gridY -
						// 1) if gridY > 0, otherwise (gridX + 1, gridY + 1).
						if (collisionBubbleSprite.gridX < 29)
						{
							// Example: a hit at (3,4) tries (4,4) first.
							if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
							}
							else if (collisionBubbleSprite.gridY > 0)
							{
								// Example: a hit at (3,4) with (4,4) taken tries (3,3).
								if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
								}
							}
							else
							{
								// Top edge (gridY == 0) with (gridX + 1, 0) occupied: the fallback
								// is (gridX + 1, 1).
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
								}
							}
						}
						else if (collisionBubbleSprite.gridY > 0)
						{
							// Last column with odd gridX: only (gridX, gridY - 1), which needs
							// gridY > 0.
							if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
							}
						}
					}
					else
					{
						// For even gridX this case has up to three ordered candidates. That is the
						// longest fallback chain in the switch.
						if (collisionBubbleSprite.gridY > 0)
						{
							if (collisionBubbleSprite.gridX < 29)
							{
								// Example: a hit at (4,3) tries (5,2), then (4,2), then (5,3). The
								// first empty one is filled.
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
								}
								else if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1] == null)
								{
									// Second choice: same column, one gridY lower.
									ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
								}
								else if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
								{
									// Third choice: next column, same gridY.
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								}
							}

							else if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1] == null)
							{
								// No next column (gridX >= 29): only the same-column cell (gridX,
								// gridY - 1) can be tried.
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY - 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY - 1);
							}
						}
						else if (collisionBubbleSprite.gridX < 29)
						{
							// Top edge with even gridX: (gridX + 1, 0) is the only candidate.
							// Example: a hit at (4,0) tries (5,0).
							if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
							}
						}
					}
					break;

				case 5:

					// Odd gridX: with a next column the order is (gridX + 1, gridY + 1), then
					// (gridX, gridY + 1) when gridY < GRID_X_SIZE - 2, otherwise (gridX + 1,
					// gridY).
					if (collisionBubbleSprite.gridX % 2 != 0)
					{
						if (collisionBubbleSprite.gridX < 29)
						{
							// Example: a hit at (3,4) tries (4,5) first.
							if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY + 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY + 1);
							}
							else if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
							{
								// Example: a hit at (3,4) with (4,5) taken tries (3,5).
								if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
								}
							}
							else if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
							{
								// Near the gridY limit the fallback stays on the same gridY in the
								// next column.
								ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
							}
						}
						else if (collisionBubbleSprite.gridY < GRID_X_SIZE - 2)
						{
							// Last column with odd gridX: only (gridX, gridY + 1), below
							// GRID_X_SIZE - 2.
							if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
							}
						}
					}
					else
					{
						// Even gridX: with a next column, cells are tried in order. Away from the
						// gridY limit the order is (gridX + 1, gridY), then (gridX, gridY + 1),
						// then (gridX + 1, gridY - 1).
						if (collisionBubbleSprite.gridX < 29)
						{
							// gridY < GRID_X_SIZE - 1 keeps gridY + 1 in range for the second
							// choice.
							if (collisionBubbleSprite.gridY < GRID_X_SIZE - 1)
							{
								// Example: a hit at (4,3) tries (5,3), then (4,4), then (5,2).
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY);
								}
								else if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
								{
									// Second choice: same column, next gridY.
									if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
									{
										ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]
											= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
										BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]);
										newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
									}
								}
								else if (collisionBubbleSprite.gridY > 0)
								{
									// Third choice, only when gridY > 0 so that gridY - 1 exists.
									if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1] == null)
									{
										ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]
											= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
										BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]);
										newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
									}
								}
							}
							else if (collisionBubbleSprite.gridY > 0)
							{
								// At the gridY limit the same-column gridY + 1 cell is skipped,
								// and only (gridX + 1, gridY - 1) is tried.
								if (ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1] == null)
								{
									ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]
										= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
									BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX + 1][collisionBubbleSprite.gridY - 1]);
									newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX + 1, collisionBubbleSprite.gridY - 1);
								}
							}
						}
						else if (collisionBubbleSprite.gridY < GRID_X_SIZE - 1)
						{
							// Last column with even gridX: only (gridX, gridY + 1) is tried.
							if (ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1] == null)
							{
								ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]
									= new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
								BubbleLayer.AddChild(ExsitBubble[collisionBubbleSprite.gridX][collisionBubbleSprite.gridY + 1]);
								newBubble = new BubbleSprite(contentManager, checkBubble.kind, collisionBubbleSprite.gridX, collisionBubbleSprite.gridY + 1);
							}
						}
					}
					break;
			}

			// The fall pass runs only when hitCoinBubble is set, and whether or not the switch
			// placed a bubble.
			if (hitCoinBubble)
			{
				// Cleared at once so one set flag triggers one fall pass.
				hitCoinBubble = false;

				// Called after the switch, so the grid CheckFallBobble inspects already holds the
				// bubble just placed, if any.
				fallKindNeighbors = CheckFallBobble();

				if (fallKindNeighbors != null)
				{
					// Each listed bubble is taken out of the grid and queued in FallList.
					for (int k = 0; k < fallKindNeighbors.Count; k++)
					{
						// Only the coordinates of each list entry are used. The bubble moved is
						// whatever ExsitBubble holds at that cell.
						i = fallKindNeighbors[k].gridX;
						j = fallKindNeighbors[k].gridY;


						// A cell that is already empty is skipped. A coordinate listed twice is
						// therefore queued only once, because the first pass sets the cell to
						// null.
						if (ExsitBubble[i][j] != null)
						{
							// The same instance moves from the grid into FallList.
							FallList.Add(ExsitBubble[i][j]);
							// Clearing the cell frees it for later placements in AddNewBubble.
							ExsitBubble[i][j] = null;
						}
					}


				}

				// Counts every entry CheckFallBobble returned, including any whose cell was
				// already empty. It can therefore exceed the number added to FallList in this
				// pass.
				totalFallCount = fallKindNeighbors.Count;

			}

		}

		/// <summary>
		/// Re-runs placement with a direction worked out from the current positions of checkBubble
		/// and collisionBubbleSprite. Both must be set before the call.
		/// </summary>
		private void RetryAddNewBubble()
		{
			// Correctionbits turns the two positions into the switch index for AddNewBubble. Only
			// results 0–5 lead to a placement.
			int index = Correctionbits(checkBubble.Position, collisionBubbleSprite.Position);

			// Uses the same rules as a direct call, including the hitCoinBubble fall pass.
			AddNewBubble(index);

		}
	}
}
