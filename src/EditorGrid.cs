using System.Collections.Generic;
using UnityEngine;

public class EditorGrid
{
	public int I;
	public int J;
	public float X;
	public float Y;
	public EditorBall ball;
    public EditorController puzzle;
    public bool dull;

    public EditorGrid(int _i, int _j)
	{
		I = _i;
		J = _j;
		ball = null;
		puzzle = EditorController.Instance;

		// Each row shifts half a step right, which staggers the rows. For example, I=2 and J=1
		// give X = startX + 2.5 steps and Y = startY − one step height.
		X = puzzle.startX + I * GameConsts.BALL_STEPWIDTH + J * 0.5f * GameConsts.BALL_STEPWIDTH;
		Y = puzzle.startY - J * GameConsts.BALL_STEPHEIGHT;
	}

	public void clean(bool gridOnly = false)
	{

        ball.dispose();
        ball= null;
		puzzle = null;

	}

    public List<EditorGrid> getNeighbours(int searchWidth = 2)
	{
        EditorController puzzle = EditorController.Instance;
		List<EditorGrid> neighbours = new List<EditorGrid>();

        int[,] around;

        if (searchWidth == 2)
        {
            // These are the six staggered-grid offsets plus {0,0}, so the cell itself is returned
            // when it holds a ball. Any other width uses four orthogonal offsets.
            around = new int[7, 2] { { 0, -1 }, { -1, 1 }, { -1, 0 }, { 1, 0 }, { 0, 1 }, { 1, -1 }, { 0, 0 } };   
        } else {
            around = new int[4, 2] { { 0, 1 }, { 0, -1 }, { 1, 0 }, { -1, 0 } };
        }

        for (int k = 0; k < around.GetLength(0); k++)
        {
            int di = around[k, 0];
            int dj = around[k, 1];

            // Offsets that fall off the map are skipped. The map is indexed [i][j] within mapWidth
            // by mapHeight.
            if ((J + dj >= puzzle.mapHeight) || (I + di < 0) || (J + dj < 0) || (I + di >= puzzle.mapWidth))
				continue;

			if (puzzle.map[I + di][J + dj].ball != null)
            {
                neighbours.Add(puzzle.map[I + di][J + dj]);
            }
		}

		return neighbours;
	}

	void Start()
	{

	}

	void Update()
	{

	}
}
