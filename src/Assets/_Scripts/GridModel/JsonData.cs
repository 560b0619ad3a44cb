/*
 * Plain serializable mirror of a puzzle. One constructor reads it from a SimpleJSON node, and
 * another builds it from a Grid and a name-to-color palette. Grid's own constructor turns it back
 * into blocks by looking up each cell's color name in colors. Cells are stored row by row as color
 * names, and colors as 0–255 integer channels.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using TMPro;
using UnityEngine;

namespace GridModel
{
    /// <summary>
    /// Proxy between grid and simpleJSON to be directly serialized
    /// </summary>
    [Serializable]
    public class JsonData
    {
        // Name of the puzzle
        public string name;
        // Amount of columns
        public int width, height;
        // Contains the colorset
        public JsonColor[] colors;
        // Contains each row of blocks
        public string[][] puzzle;
        // true if the puzzle is solved
        public bool isSolved;

        public JsonData()
        {
            // Defaults give a 0x0 unsolved puzzle whose colors and puzzle arrays each hold one
            // null slot until another constructor replaces them.
            name = string.Empty;
            width = height = 0;
            colors = new JsonColor[1];
            puzzle = new string[1][];
            isSolved = false;
        }

        public JsonData(JSONNode data) : this()
        {
            // Values come through SimpleJSON's implicit conversions from a node to string, int and
            // bool.
            name = data["name"];
            width = data["width"];
            height = data["height"];
            colors = new JsonColor[data["colors"].Count];
            for(int i = 0; i < colors.Length; i++)
            {
                colors[i] = new JsonColor(data["colors"][i]["r"], data["colors"][i]["g"],
                    data["colors"][i]["b"], data["colors"][i]["name"]);
            }

            // Row lengths come from each JSON row, not from width, while Grid's JsonData
            // constructor reads height rows of width cells, so the two must agree.
            puzzle = new string[data["puzzle"].Count][];
            for (int i = 0; i < puzzle.Length; i++)
            {
                puzzle[i] = new string[data["puzzle"][i].Count];
                for (int j = 0; j < puzzle[i].Length; j++)
                {
                    puzzle[i][j] = data["puzzle"][i][j];
                }
            }
            isSolved = data["isSolved"];

        }

        public JsonData(Grid grid, Dictionary<String, Color> puzzleColors) : this()
        {
            // name is not set here and stays empty.
            width = grid.Cols.Count;
            height = grid.Rows.Count;
            isSolved = grid.Solved;
            colors = new JsonColor[puzzleColors.Count];
            int i = 0;
            // Reverse lookup from color to name; Dictionary.Add throws if two palette names map to
            // the same Color.
            var colorList = new Dictionary<Color, String>();
            foreach (var color in puzzleColors)
            {
                colors[i++] = new JsonColor(color.Value, color.Key);
                colorList.Add(color.Value, color.Key);
            }

            puzzle = new string[grid.Rows.Count][];

            for (i = 0; i < puzzle.Length; i++)
            {
                puzzle[i] = new string[grid.Rows[i].Blocks.Count];
                for (int j = 0; j < puzzle[i].Length; j++)
                {
                    var color = grid.Rows[i].Blocks[j].BlockColor;
                    // A block color missing from the palette, such as clear for empty blocks
                    // unless clear has a name, is written as Unknown. Grid's JsonData constructor
                    // reads that back as an empty block unless a palette entry is named Unknown.
                    if (colorList.ContainsKey(color))
                    {
                        puzzle[i][j] = colorList[color];
                    } else
                    {
                        puzzle[i][j] = "Unknown";
                    }
                }
            }
        }

        public override string ToString()
        {
            // Debug summary in which every cell is followed by a comma, including the last one in
            // its row.
            var s = $"{name}: ({width}x{height})\n";
            s += "  Colors:\n";
            for(int i = 0; i < colors.Length; i++)
            {
                s += $"   - {colors[i].name}({colors[i].r}, {colors[i].g}, {colors[i].b})\n";
            }
            s += "\n   Puzzle:\n";
            for(int i = 0; i < puzzle.Length; i++)
            {
                s += "   - ";
                if(puzzle[i] != null)
                {
                    for (int j = 0; j < puzzle[i].Length; j++)
                    {
                        s += $"{puzzle[i][j]},";
                    }
                    s += "\n";
                }
            }

            return s;
        }
    }

    /// <summary>
    /// Proxy between grid and simpleJSON to be directly serialized
    /// </summary>
    [Serializable]
    public class JsonColor
    {
        // Rgb values
        public int r, g, b;
        // Name of the color
        public String name;

        public JsonColor()
        {
            // Default channels are white.
            r = g = b = 255;
            name = string.Empty;
        }

        public JsonColor(int r, int g, int b, string name) : this()
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.name = name;
        }

        public JsonColor(Color color, String name) : this()
        {
            // Truncation can shift a channel on a round trip: 0.5 becomes (int)127.5 = 127, which
            // reads back as 127/255 ≈ 0.498.
            this.r = (int)(color.r * 255);
            this.g = (int)(color.g * 255);
            this.b = (int)(color.b * 255);
            this.name = name;
        }

        public Color GetUnityColor()
        {
            // The three-argument Color constructor sets alpha to 1, so colors read back are
            // opaque.
            return new Color(r / 255f, g / 255f, b / 255f);
        }
    }
}
