/*
 * Runs a picross-style painting game across three screens: puzzle select, the full puzzle, and one
 * zoomed sub-puzzle. Screen names are pushed onto a stack, and GoBack pops it and rebuilds
 * whichever screen is then on top. NewPuzzle loads a solution from a JSON file in streaming assets
 * and the player's saved grid from a binary file in persistent data. It then builds block and
 * outline objects under every "Grid"-tagged object and enters the puzzle screen. On a sub-puzzle,
 * SetBlockColor paints the model and sprite, refreshes that column's and row's rule numbers, and
 * counts sub-puzzles that become solved. The fields currentPuzzle, data, puzzleColors and
 * numGridsSolved are shared by all these steps, and puzzleColors is replaced on each solution
 * load.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GridModel;
using TMPro;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using SimpleJSON;
using System.Linq;

/// <summary>
/// Awake creates the collections before Start looks up scene objects by name ("Palette",
/// "PaintBrush", "Text Box", "ClockText"), so those objects must exist when the scene starts.
/// </summary>
public class PuzzleManager : MonoBehaviour
{

    #region MyVariables
    /** CONSTANTS **/
    private const string TITLE_STATE = "title";
    /// <summary>
    /// GoBack's switch compares against these strings, so the pushed values and the case labels
    /// must stay identical.
    /// </summary>
    private const string PUZZLE_SELECT_STATE = "puzzle select";
    private const string PUZZLE_STATE = "puzzle";
    private const string SUBPUZZLE_STATE = "subpuzzle";

    /// <summary>
    /// Appended to Application.persistentDataPath. Each puzzle's progress is stored there as
    /// "&lt;json name without .json&gt;.dat", and HasPlayedBefore treats any file in this folder as
    /// earlier play.
    /// </summary>
    private const string PUZZLE_FOLDER = "/Puzzles";
    private const string SAVE_FILE_NAME = "playerInfo.dat";

    /// <summary>
    /// Used both to pick column or row rules and as part of the number object names, giving
    /// "NumberCol_i" or "NumberRow_i" under a sub-grid's "Number Canvas".
    /// </summary>
    private const string COLUMN = "Col";
    private const string ROW = "Row";

    /// <summary>
    /// Alpha values for rule indicators: LIGHTEN_* is used while a rule is unfulfilled and SOLVED_*
    /// once it is fulfilled. An outline alpha of 0 hides the outline of a fulfilled number.
    /// </summary>
    private const float LIGHTEN_CIRCLE = 0.5019608f;
    private const float SOLVED_CIRCLE = 0.21568628f;
    private const float LIGHTEN_NUMBER = 1f;
    private const float SOLVED_NUMBER = 0.42352942f;
    private const float SOLVED_OUTLINE = 0f;
    /// <summary>
    /// Count of sub-puzzles per puzzle. SetUpPuzzleState checks indices 0 to NUM_GRIDS-1, and
    /// reaching this many solved marks the full puzzle solved.
    /// </summary>
    private const int NUM_GRIDS = 4;
    /// <summary>
    /// Ticked every frame by Update; RandomizePuzzle starts it with a callback that writes the
    /// clock text.
    /// </summary>
    private DownTimer downTimer = new DownTimer();

    /** PUBLIC VARIABLES **/
    // Public variables for unity editor access
    [Tooltip("Drag the color to save into the Color Palette")]
	public Color currentColor;

    /// <summary>
    /// One instance per block is created by DisplayCanvas to draw a thumbnail of saved progress on
    /// a select-screen canvas.
    /// </summary>
    [Tooltip("Drag the Small Canvas prefab here!")]
    public GameObject puzzlePixel;

    /// <summary>
    /// Shown only on the full puzzle screen; SetUpPuzzleState gives it a fixed position and scale.
    /// </summary>
    [Tooltip("Drag and drop Backdrop prefab here!")]
    public GameObject backdrop;

    /// <summary>
    /// NewPuzzle instantiates one per cell of every sub-grid and names it "Block_x_y" so it can be
    /// found later by name.
    /// </summary>
    [Tooltip("Drag and drop block prefab here!")]
    public GameObject block;

    /// <summary>
    /// NewPuzzle instantiates these for the border row, the border column and each cell, choosing
    /// one of three sprites.
    /// </summary>
    [Tooltip("Drag and drop blockOutline prefab here!")]
    public GameObject blockOutline;

    /** PRIVATE VARIABLES **/
    // Public variables accessible with Inspector
    [SerializeField] GameObject palette;

    // Variables that need to be accessed by other classes
    private GridModel.Puzzle currentPuzzle;
    /// <summary>
    /// Keeps the ".json" suffix; it is stripped when the save file name is built.
    /// </summary>
    private string currentPuzzleName;
    /// <summary>
    /// Only assigned in GoBack, just before the grid is saved.
    /// </summary>
    private GridModel.Grid playerData;
    /// <summary>
    /// Set by SetSubPuzzle. UpdateRules builds number object names from it, so SetBlockColor must
    /// not run before a sub-grid is selected.
    /// </summary>
    private GameObject currentSubGrid;

    /// <summary>
    /// Recounted in SetUpPuzzleState and incremented in SetBlockColor. Making a solved sub-puzzle
    /// unsolved again does not decrement it.
    /// </summary>
    private int numGridsSolved;

    /// <summary>
    /// Solution of the loaded puzzle. Width/2 by Height/2 is the size of one sub-grid, and while it
    /// is null SetBlocksVisibility does nothing.
    /// </summary>
    private PuzzleData data;

    private PaintBrush paintBrush;

    /// <summary>
    /// Color name to color, from the solution file. The enumeration position of each color is the
    /// index j used in number object names, both in DisplayRowOrColNumbers and in SetBlockColor.
    /// </summary>
    private Dictionary<string, Color> puzzleColors;
    private Dictionary<Color, int> puzzleColorIndex;

    private AnimatedText textBox;
    private TMP_Text timerBox;
    private BackgroundAudioManager bgAudioManager;

    // Variable to keep track of last state
    private Stack<string> state;
    #endregion

    #region MyFunctions
    #region UnityLifecycle
    /// <summary>
    /// Runs before Start, so the state stack and color map already exist when Start builds the
    /// select screen.
    /// </summary>
    private void Awake() {
        numGridsSolved = 0;
        puzzleColors = new Dictionary<string, Color>();
        state = new Stack<string>();
    }

    // Called the first time this script is active and enabled
    private void Start() {
        //assigns variables to gameobjects
        palette = GameObject.Find("Palette");
        currentPuzzle = new GridModel.Puzzle();

        paintBrush = GameObject.Find("PaintBrush").GetComponent<PaintBrush>();
        bgAudioManager = Camera.main.GetComponent<BackgroundAudioManager>();

        textBox = GameObject.Find("Text Box").GetComponent<AnimatedText>();
        timerBox = GameObject.Find("ClockText").GetComponent<TMP_Text>();

        // Ah, that's the joy of starting on the puzzle select screen - less stuff  
        SetUpPuzzleSelectState(true);
    }

    /// <summary>
    /// Advances the timer every frame; the callback given to Begin handles display and the Done
    /// check.
    /// </summary>
    private void Update() {
        if (downTimer == null) return;
        downTimer.Tick();
    }

    #endregion
    #region StateManagement

    /// <summary>
    /// Resets the puzzle model and shows the canvases "Puzzle_0", "Puzzle_1" and so on, stopping at
    /// the first missing index, so a gap in numbering hides every later canvas. It destroys the
    /// blocks and outlines built by NewPuzzle, so NewPuzzle must rebuild them. Start pushes this
    /// state once; GoBack calls it without pushing because the stack already has it on top.
    /// </summary>
    public void SetUpPuzzleSelectState(bool isPushingState = false) {

        currentPuzzle = new GridModel.Puzzle();

        // Render puzzle canvas
        bool hasPuzzle = true;
        int index = 0;
        while(hasPuzzle == true) {
            GameObject puzzle = GameObject.Find("Puzzle_" + index);
            if (puzzle == null) {
                hasPuzzle = false;
            } else {
                puzzle.GetComponent<SpriteRenderer>().enabled = true;
                puzzle.GetComponent<BoxCollider2D>().enabled = true;
                GameObject.Find(puzzle.name + "/Easel").GetComponent<SpriteRenderer>().enabled = true;
                // Adds new thumbnail pixels each time the screen is shown; SetUpPuzzleState
                // destroys them by the "PuzzlePixel" tag.
                DisplayCanvas(puzzle);
            }
            index++;
        }
        
        // Make sure necessary items on puzzle and palette screen are not rendered and clickable
        backdrop.GetComponent<SpriteRenderer>().enabled = false;

        /* Hide sub puzzle canvas */
        foreach(GameObject subGrid in GameObject.FindGameObjectsWithTag("Grid") ) {
            subGrid.GetComponent<BoxCollider2D>().enabled = false;
        }

        foreach(GameObject block in GameObject.FindGameObjectsWithTag("Block")) {
            Destroy(block);
        }

        foreach(GameObject blockOutline in GameObject.FindGameObjectsWithTag("BlockOutline")) {
            Destroy(blockOutline);
        }

        bgAudioManager.PlayMenu(true);
        GameObject.Find("Back Arrow").GetComponent<Image>().enabled = false;

        // If first time player is visiting game, direct player to click painting
        // Otherwise, welcome them back
        if (HasPlayedBefore() == false) {
            textBox.NewDialogue("Welcome to Bob PicRoss! Click a canvas to get started.");
        } else {
            textBox.NewDialogue("Welcome back! Continue where you left off or start a new painting.");
        }

        if (isPushingState == true) {
            state.Push(PUZZLE_SELECT_STATE);
        }

    }

    /// <summary>
    /// Reads the puzzle's JSON file name from its Puzzle component and loads the saved player grid.
    /// With no save, nothing is drawn. Otherwise one pixel per block is placed between
    /// PuzzlePixel's INIT_POSITION and its END_ROW and END_COL corners.
    /// </summary>
    private void DisplayCanvas(GameObject puzzle) {
        Puzzle info = puzzle.GetComponent<Puzzle>();
        string file = info.puzzleData;

        GridModel.Grid grid = LoadPlayerPuzzle(file.Replace(".json", string.Empty));

        if (grid != null) {
            int width = grid.Cols.Count;
            int height = grid.Rows.Count;

            Vector3 INIT = PuzzlePixel.INIT_POSITION;
            Vector3 END_ROW = PuzzlePixel.END_ROW;
            Vector3 END_COL = PuzzlePixel.END_COL;

            // Step per cell. For example, with width 10 and END_ROW.x - INIT.x = 2, the x step is
            // 0.2.
            Vector3 incrementIndex = new Vector3((END_ROW.x - INIT.x) / width, (END_COL.y - INIT.y) / height, 1);
            for (int i = 0; i < width * height; i++) {
                // Blocks are walked row by row. For example, i = 23 with width 10 gives x = 3 and
                // y = 2, so that pixel sits 0.6 to the right of INIT.x.
                int x = i % width;
                int y = i / width;

                Block block = grid.GetBlock(x, y);
                Color blockColor = block.BlockColor;

                Vector3 pos = new Vector3(INIT.x + (x * incrementIndex.x), INIT.y + (y * incrementIndex.y), 0);
                GameObject pixel = Instantiate(puzzlePixel, puzzle.transform);

                // Have to scale puzzle image to appropriate size
                pixel.transform.localScale = new Vector3(0.1461034f, 0.1461034f, 1);
                pixel.transform.localPosition = pos;
                pixel.GetComponent<SpriteRenderer>().color = blockColor;
            }
        }
    }

    /// <summary>
    /// Loads the solution, which also replaces puzzleColors, and passes it to the model with the
    /// saved grid. The saved grid is null when no save exists. If the solution file is missing,
    /// data is null and nothing else changes.
    /// </summary>
    public void NewPuzzle(string jsonFilename) {
        data = LoadPuzzleSolution(jsonFilename);

        if (data != null) {
            currentPuzzle.SetPuzzle(data, LoadPlayerPuzzle(jsonFilename.Replace(".json", string.Empty)));
            currentPuzzleName = jsonFilename;

            /* Create sub puzzle canvas */
            foreach(GameObject subGrid in GameObject.FindGameObjectsWithTag("Grid") ) {
                SubGrid grid = subGrid.GetComponent<SubGrid>();
                int index = grid.GetIndex();
                // Selecting the sub-puzzle first makes GetPlayerBlockColor read that quadrant's
                // cells; UnsetSubPuzzle after the loops clears it again.
                currentPuzzle.SetSubPuzzle(index);
                // Both loops start at -1 to add one border row and one border column. Row -1 gets
                // bottom borders for x >= 0, column -1 gets right borders, and the corner (-1,-1)
                // gets nothing. With Width 10, x runs -1..4, which gives 5 cells per row plus the
                // border.
                for (int y = -1; y < (data.Height / 2); y++) {
                    for (int x = -1; x < (data.Width / 2); x++) {
                        // Cells are 0.32 apart in local space, and y grows downward on screen.
                        Vector3 newPos = new Vector3(x * 0.32f, y * -0.32f);
                        if (y < 0) {
                            if (x >= 0) {
                                GameObject newBlockOutline = Instantiate(blockOutline, subGrid.transform);
                                newBlockOutline.GetComponent<SpriteRenderer>().sprite = newBlockOutline.GetComponent<BlockOutline>().bottomBorder;
                                newBlockOutline.transform.localPosition = newPos;
                            }
                        } else if (x < 0) {
                            GameObject newBlockOutline = Instantiate(blockOutline, subGrid.transform);
                            newBlockOutline.GetComponent<SpriteRenderer>().sprite = newBlockOutline.GetComponent<BlockOutline>().rightBorder;
                            newBlockOutline.transform.localPosition = newPos;
                        } else {
                            GameObject newBlock = Instantiate(block, subGrid.transform);
                            // SetBlocksVisibility finds blocks through exactly this "Block_x_y"
                            // name under the sub-grid.
                            newBlock.name = "Block_" + x + "_" + y;
                            newBlock.transform.localPosition = newPos;
                            newBlock.GetComponent<SpriteRenderer>().color = currentPuzzle.GetPlayerBlockColor(x, y);

                            GameObject newBlockOutline = Instantiate(blockOutline, subGrid.transform);
                            newBlockOutline.GetComponent<SpriteRenderer>().sprite = newBlockOutline.GetComponent<BlockOutline>().bothBorders;
                            newBlockOutline.transform.localPosition = newPos;
                        }
                    }
                }
                currentPuzzle.UnsetSubPuzzle();
            }

            SetUpPuzzleState();
        }
    }

    /// <summary>
    /// Hides the select screen, shows the backdrop, returns each sub-grid to its initial position
    /// and scale, and recounts solved sub-puzzles. NewPuzzle calls it with the default true and a
    /// push. GoBack calls it with false after leaving a sub-puzzle, and then a fully solved puzzle
    /// is randomized.
    /// </summary>
    private void SetUpPuzzleState(bool isPushingState = true) {

        currentPuzzle.UnsetSubPuzzle();
        numGridsSolved = 0;
        currentSubGrid = null;

        GameObject helpButton = GameObject.Find("Help Button");
        helpButton.GetComponent<Image>().enabled = false;
        helpButton.GetComponent<Button>().enabled = false;

        // Hide puzzle canvas
        bool hasPuzzle = true;
        int index = 0;
        while(hasPuzzle == true) {
            GameObject puzzle = GameObject.Find("Puzzle_" + index);
            if (puzzle == null) {
                hasPuzzle = false;
            } else {
                puzzle.GetComponent<SpriteRenderer>().enabled = false;
                puzzle.GetComponent<BoxCollider2D>().enabled = false;
                GameObject.Find(puzzle.name + "/Easel").GetComponent<SpriteRenderer>().enabled = false;

                // Removes the thumbnails that DisplayCanvas created on the select screen.
                foreach(GameObject pixel in GameObject.FindGameObjectsWithTag("PuzzlePixel")) {
                    Destroy(pixel);
                }
            }
            index++;
        }

        // Set backdrop to appropriate size and render
        backdrop.GetComponent<SpriteRenderer>().enabled = true;
        backdrop.transform.localPosition = new Vector3(0.788f, -2.1284f, 0);
        backdrop.transform.localScale = new Vector3(6.921085f, 6.921085f, 1);

        /* Show and reset sub puzzle canvas */
        foreach(GameObject subGrid in GameObject.FindGameObjectsWithTag("Grid") ) {
            subGrid.GetComponent<BoxCollider2D>().enabled = true;
            SetBlocksVisibility(subGrid, true, false);
            subGrid.transform.localPosition = subGrid.GetComponent<SubGrid>().initPosition;
            subGrid.transform.localScale = subGrid.GetComponent<SubGrid>().initScale;
        }

        index = 0;
        // Rules are read for the selected sub-puzzle only, so each index is set before
        // CheckIfSolved and unset afterwards.
        for (; index < NUM_GRIDS; index++) {
            currentPuzzle.SetSubPuzzle(index);
            if (CheckIfSolved() == true) {
                numGridsSolved++;
            }
            currentPuzzle.UnsetSubPuzzle();
        }

        // The full-puzzle flag is only ever set to true here, never cleared.
        if (numGridsSolved == NUM_GRIDS) {
            currentPuzzle.SetFullPuzzleSolved(true);
        }

        // Make sure all number canvases are not rendered and clickable
        foreach(GameObject colNum in GameObject.FindGameObjectsWithTag("ColorNumber")) {
            colNum.GetComponent<Text>().enabled = false;
        }

        foreach(GameObject circle in GameObject.FindGameObjectsWithTag("ColorNumberCircle")) {
            circle.GetComponent<Image>().enabled = false;
        }

        bgAudioManager.PlayPuzzle(true);
        GameObject.Find("Back Arrow").GetComponent<Image>().enabled = true;
        palette.GetComponent<Palette>().MovePaletteOutOfScene();
        paintBrush.DisplayPaint(false);

        if (isPushingState == true) {
            if (numGridsSolved == 0) {
                textBox.NewDialogue("Let's focus in on the canvas. Pick a section of the puzzle to paint!", 0);
            } else if (numGridsSolved < NUM_GRIDS) {
                textBox.NewDialogue("Time to finish this up. Anything's possible when you try!");
            } else {
                textBox.NewDialogue("What a beautiful painting. Let's mix it up a bit - check the puzzle again!");
            }
        } else {
            // Each return from a sub-puzzle while all four are solved randomizes the puzzle again
            // and restarts the timer.
            if (numGridsSolved < NUM_GRIDS) {
                textBox.NewDialogue("Pick a section of the puzzle to paint, or go back to choose a new canvas.");
            } else {
                textBox.NewDialogue("This is quite the composition, but let's add more color - check the puzzle again!");
                RandomizePuzzle();
            }
        }

        if (isPushingState == true) {
            state.Push(PUZZLE_STATE);
        }
    }

    /// <summary>
    /// Selects sub-puzzle index on the model and records whether it is already solved. That way
    /// SetBlockColor only counts a change from unsolved to solved. Afterwards it enlarges the
    /// chosen sub-grid, hides the others, fills in rule numbers, shows the palette and pushes
    /// SUBPUZZLE_STATE.
    /// </summary>
    public void SetSubPuzzle(int index, GameObject selectedGrid) {
        currentPuzzle.SetSubPuzzle(index);
        currentPuzzle.SetSubPuzzleSolved(CheckIfSolved());
        currentSubGrid = selectedGrid;

        GameObject helpButton = GameObject.Find("Help Button");
        helpButton.GetComponent<Image>().enabled = true;
        helpButton.GetComponent<Button>().enabled = true;

        // Hide backdrop
        backdrop.GetComponent<SpriteRenderer>().enabled = false;

        // Deselect block and make sure subCanvasBlocks are not clickable
        float subGridChange = 0.0625f;
        // Fewer colors make a larger grid. For example, with two unused palette slots, scaleChange
        // = 0.125, the scale becomes 1.625 and the position moves 0.125 left and up.
        float scaleChange = subGridChange * (Palette.MAX_PAINTS - puzzleColors.Count);
        foreach (GameObject subGrid in GameObject.FindGameObjectsWithTag("Grid")) {
            subGrid.GetComponent<BoxCollider2D>().enabled = false;
            if (subGrid == selectedGrid) {
                SetBlocksVisibility(subGrid, true, true);
                // 1.25 scaling is perfect, but 1.5 is better!
                subGrid.transform.localPosition = new Vector3(0.028f - scaleChange, -0.135f + scaleChange, 0);
                subGrid.transform.localScale = new Vector3(1.5f + scaleChange, 1.5f + scaleChange, 1);

                string numberCanvasName = subGrid.name + "/Number Canvas";
                int numColors = puzzleColors.Count;
                // A sub-grid has Width/2 columns and Height/2 rows, matching the blocks built in
                // NewPuzzle.
                DisplayRowOrColNumbers((data.Width / 2), COLUMN, numberCanvasName, numColors);
                DisplayRowOrColNumbers((data.Height / 2), ROW, numberCanvasName, numColors);
            } else {
                SetBlocksVisibility(subGrid, false, false);
            }
        }

        // Display persistent palette
        palette.GetComponent<Palette>().SetPaints(puzzleColors.Select(pair => pair.Value).ToList());

        palette.GetComponent<Palette>().MovePaletteIntoScene();
        // The brush starts with the solution color of the puzzle's first block.
        SetCurrentColor(data.Blocks[0].BlockColor);

        if (numGridsSolved < NUM_GRIDS) {
            if (CheckIfSolved() == true) {
                textBox.NewDialogue("This looks great! I can't wait to see the whole piece finished.");
            } else {
                textBox.NewDialogue("Pick colors from the palette in the bottom left. Have fun painting!", 5);
            }
        } else {
            textBox.NewDialogue("I've changed up the puzzle a bit. Let's stretch your imagination!", 5);
        }

        state.Push(SUBPUZZLE_STATE);
    }

    /// <summary>
    /// For each column or row i, walks every palette slot j and finds the circle and number objects
    /// by name. Slots at or beyond numColors, or with no number object, are left untouched. A color
    /// with a rule shows its count, dimmed when fulfilled and circled when contiguous. A color
    /// without a rule has its text hidden.
    /// </summary>
    private void DisplayRowOrColNumbers(int maxBlocks, string colOrRow, string numberCanvas, int numColors) {

        for (int i = 0; i < maxBlocks; i++) {
            RuleSet rules;
            if (colOrRow == COLUMN) {
                rules = currentPuzzle.GetRuleSetFromColumn(i);
            } else {
                rules = currentPuzzle.GetRuleSetFromRow(i);
            }

            List<Color> tempColors = puzzleColors.Select(pair => pair.Value).ToList();
            for (int j = 0; j < Palette.MAX_PAINTS; j++) {
                string numColCanvasName = numberCanvas + "/Number" + colOrRow + "_" + i;
                string numColCircleName = numColCanvasName + "/Number_Circle_0_" + j;
                GameObject numCircle = GameObject.Find(numColCircleName);
                GameObject num = GameObject.Find(numColCircleName + "/Number_0_" + j);

                if (num != null && j < numColors) {
                    Color newColor = tempColors[j];
                    Text text = num.GetComponent<Text>();
                    text.enabled = true;
                    text.color = newColor;

                    // Add and/or set outline to help numbers be ledgeable on any base color
                    Outline[] outlines = num.GetComponents<Outline>();
                    // Pads the number to exactly two Outline components, keeping any existing ones
                    // and adding only what is missing.
                    if (outlines.Length < 2) {
                        Outline[] newOutlines = new Outline[2];

                        for (int k = 0; k < 2; k++) {
                            if (k < outlines.Length) {
                                newOutlines[k] = outlines[k];
                            } else {
                                newOutlines[k] = num.AddComponent<Outline>();
                            }
                        }

                        outlines = newOutlines;
                    }
                        
                    // Picks an outline that contrasts with the number. For example, color (0.2,
                    // 0.3, 0.1) has mean 0.2, below 0.5, so its outline is white.
                    float newColorMean = (text.color.r + text.color.g + text.color.b) / 3;
                    Color newOutlineColor = (newColorMean < 0.5f) ? Color.white : Color.black;
                    for (int k = 0; k < outlines.Length; k++) {
                        Outline outline = outlines[k];
                        outline.effectDistance = new Vector2(0.1f, 0.1f);
                        outline.effectColor = newOutlineColor;
                    }

                    if (rules.RuleDictionary.ContainsKey(tempColors[j]) == true) {
                        Rule rule = rules.RuleDictionary[tempColors[j]];
                        text.text = rule.Count.ToString();

                        /* Have to refresh color circles and outlines */
                        if (rule.CurrentlyFulfilled == true) {
                            text.color = new Color(text.color.r, text.color.g, text.color.b, SOLVED_NUMBER);
                            for (int k = 0; k < outlines.Length; k++) {
                                var outline = outlines[k];
                                outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, SOLVED_OUTLINE);
                            }
                        }

                        /* Display color circle around number */
                        if (rule.Contiguous == true) {
                            Image circleImage = numCircle.GetComponent<Image>();
                            circleImage.enabled = true;
                            // The circle alpha follows the same rule as UpdateRules, so both paths
                            // show the same state.
                            Color imageColor = new Color(newColor.r, newColor.g, newColor.b, (rule.CurrentlyFulfilled == true) ? SOLVED_CIRCLE : LIGHTEN_CIRCLE); 
                            circleImage.color = imageColor;
                        }
                    } else {
                        text.enabled = false;
                    }
                }
            }
        }
    }

    // Method to render or hide elements of each sub-puzzle depending on whether or not it is currently being interacted with
    // NOTE: takes in both renderer and collider settings to keep render and click availability in sync with each other
    private void SetBlocksVisibility(GameObject grid, bool isRendered, bool isClickable) {

        if (data != null) {
            for (int x = 0; x < (data.Width / 2); x++) {
                for (int y = 0; y < (data.Height / 2); y++) {
                    GameObject gridBlock = GameObject.Find(grid.name + "/Block_" + x + "_" + y);
                    if (gridBlock != null) {
                        gridBlock.GetComponent<SpriteRenderer>().enabled = isRendered;
                        gridBlock.GetComponent<BoxCollider2D>().enabled = isClickable;
                    }
                }
            }

            foreach(GameObject outline in GameObject.FindGameObjectsWithTag("BlockOutline")) {
                if (outline.transform.parent.gameObject == grid) {
                    outline.GetComponent<SpriteRenderer>().enabled = isRendered;
                }
            }
        }
    }

    #endregion
    #region PaintBrush

    // Method to update color of the current paint brush in UI
    public void SetCurrentColor(Color newColor) {
        // Stores the color that SetBlockColor paints with and shows it on the brush.
        currentColor = newColor;

        paintBrush.DisplayPaint(true);
        paintBrush.SetPaint(currentColor);
    }

    // Method to set the block at column = i and row = j to the paint brush color if the way that block was clicked matches the current
    // tool button with a given sprite renderer
    public void SetBlockColor(int col, int row, SpriteRenderer block = null) {
        if (block == null) return;

        // Update color of block
        currentPuzzle.SetBlockColor(col, row, currentColor);
        block.color = currentColor;

        RuleSet rulesInCol = currentPuzzle.GetRuleSetFromColumn(col);
        RuleSet rulesInRow = currentPuzzle.GetRuleSetFromRow(row);

        // Update rule sets with new color, if applicable
        var pairs = puzzleColors.Select((pair, index) => new { pair, index });
        foreach(var item in pairs) {
            UpdateRules(item.pair.Value, item.index, COLUMN, rulesInCol, col);
            UpdateRules(item.pair.Value, item.index, ROW, rulesInRow, row);
        }

        // Check if the sub puzzle is newly solved; if it is, change dialogue box accordingly
        bool isSolved = CheckIfSolved();
        // The last of NUM_GRIDS solved sub-puzzles also sets the full-puzzle flag.
        if (isSolved == true && currentPuzzle.IsSubPuzzleSolved() == false) {
            numGridsSolved++;
            if (numGridsSolved < NUM_GRIDS) {
                textBox.NewDialogue("Amazing! This piece of the puzzle is finished. On to the next one!", 0);
                currentPuzzle.SetSubPuzzleSolved(true);
            } else {
                textBox.NewDialogue("Congratulations! You've finished the puzzle!", 0);
                currentPuzzle.SetSubPuzzleSolved(true);
                currentPuzzle.SetFullPuzzleSolved(true);
            }
        }
    }

    /// <summary>
    /// Acts only on colors that have a rule in this line. It builds the number object path from
    /// currentSubGrid and the color index, then rewrites only alpha values, keeping each color's
    /// hue. The first Outline's color is the base, and the result is applied to every outline on
    /// the number.
    /// </summary>
    private void UpdateRules(Color color, int index, string type, RuleSet rules, int coordinate) {
        if (rules.RuleDictionary.ContainsKey(color) == true) {
            Rule rule = rules.RuleDictionary[color];
            
            string numColCircleName = currentSubGrid.name + "/Number Canvas/Number" + type + "_" + coordinate + "/Number_Circle_0_" + index;
            GameObject numCircle = GameObject.Find(numColCircleName);
            GameObject num = GameObject.Find(numColCircleName + "/Number_0_" + index);

            Color colorCircle = numCircle.GetComponent<Image>().color;
            Color numColor = num.GetComponent<Text>().color;
            Color outlineColor = num.GetComponent<Outline>().effectColor;

            // Set alpha values for color number circle and number (makes them darker/lighter based on the value)
            // Also erases outline color after solved
            if (rule.CurrentlyFulfilled == true) {
                colorCircle.a = SOLVED_CIRCLE;
                numColor.a = SOLVED_NUMBER;
                outlineColor.a = SOLVED_OUTLINE;
            } else {
                colorCircle.a = LIGHTEN_CIRCLE;
                numColor.a = LIGHTEN_NUMBER;
                outlineColor.a = 1;
            } 

            numCircle.GetComponent<Image>().color = colorCircle;
            num.GetComponent<Text>().color = numColor;
            foreach (Outline outline in num.GetComponents<Outline>()) {
                outline.effectColor = outlineColor;
            }
        }
    }

    /// <summary>
    /// True when every column and row rule set of the selected sub-puzzle passes. All returns true
    /// on an empty sequence.
    /// </summary>
    private bool CheckIfSolved() {
        bool colsSolved = currentPuzzle.GetRuleSetFromAllColumns().All((rules) => rules.AllRulesOk());
        bool rowsSolved = currentPuzzle.GetRuleSetFromAllRows().All((rules) => rules.AllRulesOk());
        return colsSolved && rowsSolved;
    }
    
    #endregion
    #region GetterAndSetters

    public Color GetCurrentColor() {
        return currentColor;
    }
    #endregion

    #region NavButton

    /// <summary>
    /// Pops only while more than one state remains, so the first select state is never removed.
    /// Leaving for the select screen saves the player grid first. Returning to the puzzle screen
    /// rebuilds it without pushing, because that state is already on the stack.
    /// </summary>
    public void GoBack() {
        if (state.Count > 1) {
            state.Pop();
            switch (state.Peek()) {
                case TITLE_STATE:
                    break;
                case PUZZLE_SELECT_STATE:
                    playerData = currentPuzzle.GetPlayerGrid();
                    SavePuzzle(playerData, currentPuzzleName.Replace(".json", string.Empty));
                    SetUpPuzzleSelectState();
                    break;
                case PUZZLE_STATE:
                    SetUpPuzzleState(false);
                    break;
                case SUBPUZZLE_STATE:
                    break;
            }
        }
    }

    /// <summary>
    /// File.Exists returns false for a directory, so CreateDirectory runs on every save; it leaves
    /// an existing folder as it is. FileMode.Create overwrites the previous save. The current
    /// puzzleColors are stored together with the grid.
    /// </summary>
    private void SavePuzzle(GridModel.Grid gridToSave, string filename) {
        if (!File.Exists(Application.persistentDataPath + PUZZLE_FOLDER)) {
            Directory.CreateDirectory(Application.persistentDataPath + PUZZLE_FOLDER);
        }

        BinaryFormatter formatter = new BinaryFormatter();
        FileStream fileStream = File.Open(Application.persistentDataPath + PUZZLE_FOLDER + "/" + filename + ".dat", FileMode.Create);
        formatter.Serialize(fileStream, new JsonData(gridToSave, puzzleColors));

        fileStream.Close();
    }

    #endregion
    #region DownTimer

    /// <summary>
    /// Called by the timer callback once the timer reports Done.
    /// </summary>
    private void GameOver() {
        Debug.Log("THINGS!");
    }

    #endregion
    #region Randomizer

    /// <summary>
    /// Starts the countdown and formats the clock as minutes and seconds, so 1 minute and 5.5
    /// seconds reads "1:05.50". The callback still updates the text after Done. Then one Randomizer
    /// per puzzle color reshuffles the model, and RefreshRules rebuilds the rules to match.
    /// </summary>
    private void RandomizePuzzle() {
        downTimer.Begin((timer) => {
            if (timer.Done) GameOver();
            string timeString = "";
            var minutes = timer.Minutes;
            var seconds = timer.Seconds;
            timeString += minutes.ToString() + ":" + seconds.ToString("00.00");
            timerBox.text = timeString;
        });

        Randomizer.Initialize(currentPuzzle);
        foreach(Color color in puzzleColors.Select(pair => pair.Value)) {
            Randomizer randomizer = new Randomizer();
            randomizer.Randomize(color);
        }

        currentPuzzle.RefreshRules();
    }

    #endregion
    #region LoadJSONFile

    /// <summary>
    /// Returns null when no save exists or when it cannot be opened or deserialized; each failure
    /// is logged. The inner try lets the stream still close after a failed Deserialize, and the
    /// outer try covers File.Open failing.
    /// </summary>
    private GridModel.Grid LoadPlayerPuzzle(string filename) {
        GridModel.Grid grid = null;
        string filePath = Application.persistentDataPath + PUZZLE_FOLDER + "/" + filename + ".dat";

        // Make sure the file exists before trying to read it
        if (File.Exists(filePath)) {
            // Use try-catch to debug problems with deserializing the save file
            BinaryFormatter formatter = new BinaryFormatter();
            try {
                FileStream fileStream = File.Open(filePath, FileMode.Open);
                try {
                    JsonData grid_file = (JsonData) formatter.Deserialize(fileStream);
                    grid = new GridModel.Grid(grid_file);
                } catch (System.Exception e) {
                    Debug.LogError("File " + filePath + " formed badly for deserializing!! | " + e.Message);
                }
                fileStream.Close();
            } catch (System.Exception e) {
                Debug.LogError("Could not open file " + filePath + "! | " + e.Message);                
            }
        }

        return grid;
    }

    /// <summary>
    /// Reads the file from streamingAssetsPath and parses it with SimpleJSON. It returns null and
    /// logs when the file is missing. The local puzzleColors shadows the field, which is replaced
    /// only when isSavingColors is true, the default.
    /// </summary>
    private PuzzleData LoadPuzzleSolution(string jsonFilename, bool isSavingColors = true) {

        PuzzleData grid = null;

        string filepath = Application.streamingAssetsPath + "/" + jsonFilename;

        if (File.Exists(filepath)) {
            // Parsing the JSON file into the JsonData class
            string dataAsJson = File.ReadAllText(filepath);
            JSONNode node = JSON.Parse(dataAsJson);
            JsonData loadedData = new JsonData(node);
            
            Debug.Log(loadedData);

            grid = new PuzzleData();
            grid.Width = loadedData.width;
            grid.Height = loadedData.height;

            Dictionary<string, Color> puzzleColors = new Dictionary<string, Color>();
            foreach(JsonColor color in loadedData.colors) {
                // Channels are stored as 0–255 and divided by 255. For example, (255, 128, 0)
                // becomes about (1, 0.502, 0). A duplicate color name makes Add throw.
                puzzleColors.Add(color.name, new Color(color.r / 255f, color.g / 255f, color.b / 255f));
            }

            grid.Blocks = new List<Block>();
            // Each cell holds a color name. Blocks are appended row by row, and a name missing
            // from the colors list throws KeyNotFoundException.
            for (int i = 0; i < loadedData.puzzle.Length; i++) {
                for (int j = 0; j < loadedData.puzzle[i].Length; j++) {
                    grid.Blocks.Add(new Block(puzzleColors[loadedData.puzzle[i][j]]));
                }
            }

            /* Save names of puzzle colors to access easily throughout the program */
            if (isSavingColors == true) {
                this.puzzleColors = puzzleColors;
            }

        } else {
            Debug.LogError("Cannot load puzzle " + filepath + "!");
        }

        return grid;
    }

    #endregion
    #region MiscFunctions
    /// <summary>
    /// True only when the save folder exists and holds at least one file.
    /// </summary>
    private bool HasPlayedBefore() {
        string path = Application.persistentDataPath + PUZZLE_FOLDER;
        if (Directory.Exists(path) == true) {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            FileInfo[] fileInfo = directoryInfo.GetFiles();
            return fileInfo.Length > 0;
        }
        return false;
    }

    /// <summary>
    /// Application.Quit has no effect inside the Unity editor.
    /// </summary>
    public void ExitGame() {
        Application.Quit();
    }

    #endregion
    #endregion
}
