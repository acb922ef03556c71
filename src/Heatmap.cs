/*
 * Keeps a grid of float scores over a rectangle of the x/y plane and fills it with either enemy
 * ship threat or objective value. The constructor fixes the cell size and precomputes each cell's
 * centre. EvaluateThreat and EvaluateObjectives each clear the grid first and then add every
 * source's contribution, so an instance holds only its latest evaluation. Ship sources add stepped
 * amounts by weapon range, and objective sources add a linear falloff. GetThreatScore then reads
 * the cell under any world position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Heatmap
{
    private const float SHIP_IMPACT_RANGE = 18f;
    private const float OBJECTIVE_RANGE = 15f;
    private int width;
    private int height;
    private float cellWidth;
    private float cellHeight;
    private Vector3 bottomLeftCorner;

    private float[,] grid;
    private Vector3[,] positions;

    public Heatmap(int width, int height, Bounds bounds)
    {
        this.width = width;
        this.height = height;
        // Width and height must be positive. For example, 10 cells over a bounds 100 wide gives a
        // cellWidth of 10, so cell x=0 has its centre at min.x + 5. With a zero count,
        // GetThreatScore's clamp range becomes 0..-1.
        cellWidth = bounds.size.x / width;
        cellHeight = bounds.size.y / height;
        // Only x and y are used. Cell positions have z = 0, and distances are measured against
        // them.
        bottomLeftCorner = new Vector3(bounds.min.x, bounds.min.y);

        grid = new float[width, height];
        positions = new Vector3[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                positions[x, y] = new Vector3(bottomLeftCorner.x + (x + 0.5f) * cellWidth, bottomLeftCorner.y + (y + 0.5f) * cellHeight);
            }
        }
    }

    public void EvaluateThreat(List<Ship> enemyShips, bool showDebugInfo = true) {
        // Clearing first stops contributions from an earlier call from piling onto the new ones.
        Clear();
        for (int i = 0; i < enemyShips.Count; i++) {
            EvaluateShipThreat(enemyShips[i]);
        }
        if (showDebugInfo) {
            // Threat is drawn on a scale of 4, the highest single-ship value, while objectives use
            // 1.
            ShowDebug(4f);
        }
    }

    public void EvaluateObjectives(List<Objective> objectives, bool showDebugInfo = false) {
        Clear();
        for (int i = 0; i < objectives.Count; i++) {
            EvaluateObjectiveScore(objectives[i]);
        }
        if (showDebugInfo) {
            ShowDebug(1f);
        }
    }

    private void Clear() {
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                grid[i, j] = 0f;
            }
        }
    }

    /// <summary>
    /// Draws one upward ray per cell from the cell's lower-left corner, lasting 7 seconds, coloured
    /// by band. With highestValue 4, values below 0.1 are white, up to 1 blue, up to 2 green, up to
    /// 4 cyan and above 4 red.
    /// </summary>
    private void ShowDebug(float highestValue)
    {
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                if (grid[i, j] < highestValue / 40f)
                {
                    Debug.DrawRay(new Vector3(bottomLeftCorner.x + i * cellWidth, bottomLeftCorner.y + j * cellHeight), Vector3.up, Color.white, 7f);
                }
                else if (grid[i, j] <= highestValue / 4f)
                {
                    Debug.DrawRay(new Vector3(bottomLeftCorner.x + i * cellWidth, bottomLeftCorner.y + j * cellHeight), Vector3.up, Color.blue, 7f);
                }
                else if (grid[i, j] <= highestValue / 2f)
                {
                    Debug.DrawRay(new Vector3(bottomLeftCorner.x + i * cellWidth, bottomLeftCorner.y + j * cellHeight), Vector3.up, Color.green, 7f);
                }
                else if (grid[i, j] <= highestValue)
                {
                    Debug.DrawRay(new Vector3(bottomLeftCorner.x + i * cellWidth, bottomLeftCorner.y + j * cellHeight), Vector3.up, Color.cyan, 7f);
                }
                else
                {
                    Debug.DrawRay(new Vector3(bottomLeftCorner.x + i * cellWidth, bottomLeftCorner.y + j * cellHeight), Vector3.up, Color.red, 7f);
                }
            }
        }
    }

    private void EvaluateShipThreat(Ship enemyShip)
    {
        float shipThreat = GetThreat(enemyShip);
        float maxRange = enemyShip.GetComponent<WeaponComponentHandler>().GetMaxRange();
        float minAcceptedRange = AiConfig.instance.heatmapMinShipThreatRange;
        // The square of touched cells uses the larger of weapon range and the configured minimum.
        // The distance bands below still use the weapon range alone.
        float shipMarkedRange = Mathf.Max(maxRange, minAcceptedRange);
        int cellRangeX = Mathf.CeilToInt(maxRange / cellWidth);
        int cellRangeY = Mathf.CeilToInt(maxRange / cellHeight);
        // The low bounds floor and clamp to 0, and the high bounds ceil and clamp to the grid
        // size, which acts as an exclusive limit. For a ship at x=50, bottomLeft 0, cellWidth 10
        // and range 30, this gives x from 2 to 7. A ship far outside the grid gives an empty loop.
        int minX = Mathf.Max(0, Mathf.FloorToInt((enemyShip.transform.position.x - shipMarkedRange - bottomLeftCorner.x) / cellWidth));
        int minY = Mathf.Max(0, Mathf.FloorToInt((enemyShip.transform.position.y - shipMarkedRange - bottomLeftCorner.y) / cellHeight));
        int maxX = Mathf.Min(width, Mathf.CeilToInt((enemyShip.transform.position.x + shipMarkedRange - bottomLeftCorner.x) / cellWidth));
        int maxY = Mathf.Min(height, Mathf.CeilToInt((enemyShip.transform.position.y + shipMarkedRange - bottomLeftCorner.y) / cellHeight));

        for (int x = minX; x < maxX; x++)
        {
            for (int y = minY; y < maxY; y++)
            {
                float distanceToPos = Vector3.Distance(enemyShip.transform.position, positions[x, y]);
                // With range 30 and threat 2, a cell 5 away gets +2, one 15 away +1.6 and one 25
                // away +1.2. Any cell inside the square but past the range, 35 for example, still
                // gets +0.6.
                if (distanceToPos < maxRange / 3f)
                {
                    grid[x, y] += shipThreat;
                }
                else if (distanceToPos < maxRange / 1.5f)
                {
                    grid[x, y] += shipThreat * 0.8f;
                }
                else if (distanceToPos < maxRange)
                {
                    grid[x, y] += shipThreat * 0.6f;
                }
                else
                {
                    grid[x, y] += shipThreat * 0.3f;
                }
            }
        }
    }

    private void EvaluateObjectiveScore(Objective objective) {
        // Objectives without a target add nothing to the map.
        if (objective.potentialTarget == null) {
            return;
        }

        int cellRangeX = Mathf.CeilToInt(OBJECTIVE_RANGE / cellWidth);
        int cellRangeY = Mathf.CeilToInt(OBJECTIVE_RANGE / cellHeight);
        int minX = Mathf.Max(0, Mathf.FloorToInt((objective.potentialTarget.transform.position.x - OBJECTIVE_RANGE - bottomLeftCorner.x) / cellWidth));
        int minY = Mathf.Max(0, Mathf.FloorToInt((objective.potentialTarget.transform.position.y - OBJECTIVE_RANGE - bottomLeftCorner.y) / cellHeight));
        int maxX = Mathf.Min(width, Mathf.CeilToInt((objective.potentialTarget.transform.position.x + OBJECTIVE_RANGE - bottomLeftCorner.x) / cellWidth));
        int maxY = Mathf.Min(height, Mathf.CeilToInt((objective.potentialTarget.transform.position.y + OBJECTIVE_RANGE - bottomLeftCorner.y) / cellHeight));

        for (int x = minX; x < maxX; x++)
        {
            for (int y = minY; y < maxY; y++)
            {
                // Falloff is linear, from the full score at the target to 0 at 15 units. Corner
                // cells of the square lie further out than 15, where the factor stays at 0.
                grid[x, y] += objective.score * Mathf.Max(0f, 1f - Vector3.Distance(objective.potentialTarget.transform.position, positions[x, y]) / OBJECTIVE_RANGE);
            }
        }
    }

    /// <summary>
    /// Frigate 1, Turret and Cruiser 2, Battleship 4; any other class also counts as 4.
    /// </summary>
    public static float GetThreat(Ship enemyShip)
    {
        // Objective's Defend scoring also calls this to take the defended ship's or turret's own
        // value off the sampled threat.
        switch (enemyShip.shipClass)
        {
            case Ship.Class.Frigate:
                return 1f;
            case Ship.Class.Turret:
            case Ship.Class.Cruiser:
                return 2f;
            case Ship.Class.Battleship:
                return 4f;
        }
        return 4f;
    }

    /// <summary>
    /// For example, with bottomLeft x 0 and cellWidth 10, x = -5 floors to -1 and clamps to column
    /// 0, and x = 25 reads column 2.
    /// </summary>
    public float GetThreatScore(Vector3 position) {
        // Lookups read the cell that holds the position and clamp to the grid, so positions outside
        // the bounds read the edge cells.
        return grid[Mathf.Clamp(Mathf.FloorToInt((position.x - bottomLeftCorner.x) / cellWidth), 0, width - 1), Mathf.Clamp(Mathf.FloorToInt((position.y - bottomLeftCorner.y) / cellHeight), 0, height - 1)];
    }
}
