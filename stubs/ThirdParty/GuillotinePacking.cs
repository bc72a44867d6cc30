// Stand-in for SerializationUtilities.GuillotinePacking (not the original): guillotine rectangle packing of sprites into an atlas.
// Keeps a list of free rectangles; Insert puts the rectangle into the free one that fits with the least
// area left over, cuts the rest of that free rectangle in two along the line that leaves the smaller piece
// smallest, and optionally merges free rectangles that share a whole edge. A rectangle that fits nowhere
// gives a zero-size Rect. The free list is kept in serialized fields, so the packer goes through JsonUtility.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SerializationUtilities
{
    [Serializable]
    public class GuillotinePacking
    {
        public enum FreeRectChoiceHeuristic
        {
            RectBestAreaFit
        }

        public enum GuillotineSplitHeuristic
        {
            SplitMinimizeArea
        }

        [Serializable]
        public class FreeRect
        {
            public int x, y, width, height;

            public FreeRect() { }

            public FreeRect(int x, int y, int width, int height)
            {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
            }
        }

        public int binWidth;
        public int binHeight;
        public FreeRect[] freeRectangles = new FreeRect[0];

        public GuillotinePacking() { }

        public GuillotinePacking(int width, int height)
        {
            binWidth = width;
            binHeight = height;
            freeRectangles = new[] { new FreeRect(0, 0, width, height) };
        }

        public Rect Insert(int width, int height, bool merge, FreeRectChoiceHeuristic rectChoice, GuillotineSplitHeuristic splitMethod)
        {
            var free = new List<FreeRect>(freeRectangles ?? new FreeRect[0]);
            int best = -1;
            long bestScore = long.MaxValue;
            for (int i = 0; i < free.Count; i++)
            {
                FreeRect f = free[i];
                if (width > f.width || height > f.height) continue;
                long score = (long)f.width * f.height - (long)width * height; // best area fit
                if (score < bestScore)
                {
                    bestScore = score;
                    best = i;
                }
            }
            if (best < 0 || width <= 0 || height <= 0) return new Rect(0f, 0f, 0f, 0f);

            FreeRect chosen = free[best];
            free.RemoveAt(best);
            Split(free, chosen, width, height);
            if (merge) Merge(free);
            freeRectangles = free.ToArray();
            return new Rect(chosen.x, chosen.y, width, height);
        }

        // Cuts the rest of f (the placed w x h sits at its corner) into a right and a top piece.
        static void Split(List<FreeRect> free, FreeRect f, int w, int h)
        {
            int restW = f.width - w;
            int restH = f.height - h;
            // horizontal cut: right piece as tall as the placed one, top piece full width
            long hSmall = Math.Min((long)restW * h, (long)f.width * restH);
            // vertical cut: right piece full height, top piece as wide as the placed one
            long vSmall = Math.Min((long)restW * f.height, (long)w * restH);
            bool horizontal = hSmall <= vSmall;

            var right = new FreeRect(f.x + w, f.y, restW, horizontal ? h : f.height);
            var top = new FreeRect(f.x, f.y + h, horizontal ? f.width : w, restH);
            if (right.width > 0 && right.height > 0) free.Add(right);
            if (top.width > 0 && top.height > 0) free.Add(top);
        }

        // Joins pairs of free rectangles that share a whole edge, until none do.
        static void Merge(List<FreeRect> free)
        {
            bool joined = true;
            while (joined)
            {
                joined = false;
                for (int i = 0; i < free.Count && !joined; i++)
                {
                    for (int j = i + 1; j < free.Count && !joined; j++)
                    {
                        FreeRect a = free[i], b = free[j];
                        if (a.y == b.y && a.height == b.height && (a.x + a.width == b.x || b.x + b.width == a.x))
                        {
                            a.x = Math.Min(a.x, b.x);
                            a.width += b.width;
                            joined = true;
                        }
                        else if (a.x == b.x && a.width == b.width && (a.y + a.height == b.y || b.y + b.height == a.y))
                        {
                            a.y = Math.Min(a.y, b.y);
                            a.height += b.height;
                            joined = true;
                        }
                        if (joined) free.RemoveAt(j);
                    }
                }
            }
        }
    }
}
