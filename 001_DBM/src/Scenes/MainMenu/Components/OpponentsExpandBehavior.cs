/*
 * Supplies the closed and open layouts for a fan of opponent cards, chosen by how many cards there
 * are. The constructor takes the cards' entities and the duration, then calls SetPositions(false)
 * from ExpandBaseBehavior. InitializeValues fills per-card lists of closed and open offsets,
 * rotations, draw orders and scales, where index i describes card i. Offsets are fractions or
 * multiples of the inherited separation: card 0 stays at the origin and opening pushes the others
 * outward along X.
 */
using DBM.Common.Components;
using DBM.Common.Entities;
using System;
using System.Linq;
using WaveEngine.Common.Math;
using WaveEngine.Framework;

namespace DBM.Scenes.MainMenu.Components
{
    public class OpponentsExpandBehavior : ExpandBaseBehavior
    {
        public OpponentsExpandBehavior(System.Collections.Generic.IEnumerable<CardEntity> items, TimeSpan duration) 
            : base()
        {
            // itemList and Duration are set before SetPositions, so that call already sees the
            // cards and the duration.
            this.itemList = items.Select(i => i.Entity).ToList();
            this.Duration = duration;
            this.SetPositions(false);
        }

        protected override void InitializeValues()
        {
            // Two cards get two-slot tables and three cards assign nothing here. Any other count,
            // including 0, 1 or more than four, gets the four-slot tables.
            switch (this.itemList.Count)
            {
                case 2:
                    // Card 1 moves from separation / 3 to separation along X; for example, from
                    // 100 to 300 if separation were 300.
                    this.close = new System.Collections.Generic.List<Vector2>
                    {
                        new Vector2(0, 0),
                        new Vector2(separation / 3, 0),
                    };
                    
                    this.open = new System.Collections.Generic.List<Vector2>
                    {
                        new Vector2(0, 0),
                        new Vector2(separation, 0),
                    };

                    // The open rotations are larger in size than the closed ones, so the cards
                    // tilt further apart as they spread.
                    this.openRotations = new System.Collections.Generic.List<float>()
                    {
                        -0.15f,
                        0.2f,
                    };

                    this.closeRotations = new System.Collections.Generic.List<float>()
                    {
                        -0.1f,
                        0.05f,
                    };

                    // Card 1 carries the higher draw order of the two.
                    this.drawOrders = new System.Collections.Generic.List<float>()
                    {
                        0.31f,
                        0.32f,
                    };

                    this.scales = new System.Collections.Generic.List<float>() { 0.8f, 0.8f };
                    break;
                case 3:
                    break;
                default:
                    // Cards 2 and 3 are offset by separation / 4 in Y in both states. Opening
                    // moves card 2 from -separation / 3 to -separation and card 3 from separation
                    // / 3 to 2 * separation, so the open fan is not symmetric about card 0.
                    this.close = new System.Collections.Generic.List<Vector2>
                    {
                        new Vector2(0, 0),
                        new Vector2(separation / 3, 0),
                        new Vector2(-separation / 3, separation / 4),
                        new Vector2(separation / 3, separation / 4),
                    };

                    this.open = new System.Collections.Generic.List<Vector2>
                    {
                        new Vector2(0, 0),
                        new Vector2(separation, 0),
                        new Vector2(-separation, separation / 4),
                        new Vector2(separation * 2, separation / 4),
                    };

                    this.openRotations = new System.Collections.Generic.List<float>()
                    {
                        -0.15f,
                        0.2f,
                        -0.35f,
                        0.35f
                    };

                    this.closeRotations = new System.Collections.Generic.List<float>()
                    {
                        -0.1f,
                        0.05f,
                        -0.2f,
                        0.15f,
                    };


                    // Ranked from lowest to highest value, the draw orders are card 2, card 0,
                    // card 1, card 3.
                    this.drawOrders = new System.Collections.Generic.List<float>()
                    {
                        0.31f,
                        0.32f,
                        0.30f,
                        0.33f,
                    };

                    // All four cards share one scale.
                    this.scales = new System.Collections.Generic.List<float>() { 0.8f, 0.8f, 0.8f, 0.8f };
                    break;
            }
        }
    }
}
