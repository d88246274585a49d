/*
 * Builds and stores a 128×128 tile map and carves a maze into a rectangle of it. MakeMaze clears
 * the area, places a fixed core pattern and seeds a stack of sites. It then grows wall lines two
 * tiles at a time from randomly chosen stacked sites, with MazePick, MazeJudge, MazeMoveAndPush
 * and MazePush sharing the stack fields and the tiles array. JoinTiles then turns each plain wall
 * tile into a tile whose flags record which neighbours are filled.
 */
using UnityEngine;



/// <summary>
/// タイル方式のマップ。
/// </summary>
internal class TPK_Map {
    /// <summary>
    /// マップを管理するためのタイルの変数群。
    /// </summary>
    public const int W_TILES_LOG2 = 7;
    /// <summary>
    /// The masking in GetTile and SetTile only wraps correctly because both sizes are powers of
    /// two, so x &amp; 127 maps 130 to 2 and -1 to 127.
    /// </summary>
    public const int WIDTH_TILES = 1 << W_TILES_LOG2;
    public const int H_TILES_LOG2 = 7;
    public const int HEIGHT_TILES = 1 << H_TILES_LOG2;
    public int MapSize { get { return WIDTH_TILES; } }


    /// <summary>
    /// マップ作成用のスタックの深さ。
    /// </summary>
    private const int SITE_STACK_SIZE = 1 << (W_TILES_LOG2 + H_TILES_LOG2 - 2);


    //プロパティ
    /// <summary>
    /// マップの各タイルの状態を管理する2次元配列（固定長）
    /// </summary>
    private TileFlags[,] tiles = new TileFlags[WIDTH_TILES, HEIGHT_TILES];



    //各タイルの内容を取得・設定するメソッドとインデクサ
    /// <summary>
    /// マップの該当タイルが持つフラグを取得する。
    /// タイル座標配列の最大値を超えた値が指定された場合は、余剰ビットがカットされる
    /// </summary>
    /// <param name="x">整数x座標</param>
    /// <param name="y">整数y座標</param>
    /// <returns></returns>
    public TileFlags GetTile(int x, int y) { return tiles[x & (WIDTH_TILES - 1), y & (HEIGHT_TILES - 1)]; }

    /// <summary>
    /// マップの該当タイルにフラグを設定する。
    /// タイル座標配列の最大値を超えた値が指定された場合は、余剰ビットがカットされる
    /// </summary>
    /// <param name="x">整数x座標</param>
    /// <param name="y">整数y座標</param>
    /// <param name="tile">設定するフラグ</param>
    public void SetTile(int x, int y, TileFlags tile) { tiles[x & (WIDTH_TILES - 1), y & (HEIGHT_TILES - 1)] = tile; }



    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TPK_Map() { }

    /// <summary>
    /// タイルの内容をまっ平らかつタイル無しに
    /// </summary>
    public void Clear() { for (int i = 0; i < WIDTH_TILES; i++) { for (int j = 0; j < HEIGHT_TILES; j++) { tiles[i, j] = TileFlags.space; } } }

    /// <summary>
    /// マップを迷路状に作成する。
    /// </summary>
    /// <param name="coreX">作成中枢の横位置[tile]</param>
    /// <param name="coreY">作成中枢の縦位置[tile]</param>
    /// <param name="radiusX">横の半径[tile]</param>
    /// <param name="radiusY">縦の半径[tile]</param>
    public void MakeMaze(int coreX, int coreY, int radiusX, int radiusY) {
        //diretionを使うのでローカル変数()を作成
        Direction[] directions = new Direction[4];

        // A negative coordinate selects the boss layout; the sign is only a flag and is removed
        // below.
        bool isBoss = (coreX < 0) || (coreY < 0);
        byte variety;
        //引数が負の数だったら反転
        if (isBoss)
        {
            coreX = -coreX;
            coreY = -coreY;
        }
        //中心から壁の少し先までを更地にするif文
        if (coreX <= radiusX || (coreX + radiusX) >= WIDTH_TILES - 1 ||
           coreY <= radiusY || (coreY + radiusY) >= HEIGHT_TILES - 1)
        {
            // This rejects areas whose cleared border, one tile past the radius, would leave the
            // array; for example coreX = 10 with radiusX = 10 would need column -1.
            return;
        }

        // Clearing one extra ring keeps space around the maze, so JoinTiles sees empty neighbours
        // at the rectangle's edge.
        for (int i = coreX - (radiusX + 1); i <= (coreX + radiusX + 1); i++)
        {
            for (int j = coreY - (radiusY + 1); j <= (coreY + radiusY + 1); j++)
            {
                tiles[i, j] = TileFlags.space;
            }
            
        }
        

        
        // Resetting stackTop discards leftover sites, so every call starts from an empty stack.
        stackTop = 0;
        /// 固定タイル作成部分
        if (isBoss)
        {
            // In the boss layout the core connects in all four directions, with one-tile walls to
            // each side; the seed sites lie two tiles out.
            tiles[coreX, coreY] = TileFlags.up | TileFlags.right | TileFlags.down | TileFlags.left | TileFlags.core | TileFlags.boss;
            tiles[(coreX - 1), coreY] = TileFlags.right | TileFlags.left | TileFlags.wall;
            MazePush((coreX - 2), coreY);
            tiles[(coreX + 1), coreY] = TileFlags.right | TileFlags.left | TileFlags.wall;
            MazePush((coreX + 2), coreY);
            tiles[coreX, (coreY - 1)] = TileFlags.up | TileFlags.down | TileFlags.wall;
            MazePush(coreX, (coreY - 2));
            tiles[coreX, (coreY + 1)] = TileFlags.up | TileFlags.down | TileFlags.wall;
            MazePush(coreX, (coreY + 2));
        }
        else
        {
            // Otherwise the core becomes a horizontal or vertical bar with equal chance, and its
            // two ends become the seed sites.
            if (Random.value <= 0.5f)
            {
                tiles[coreX, coreY] = TileFlags.right | TileFlags.left | TileFlags.core;
                MazePush((coreX - 1), coreY);
                MazePush((coreX + 1), coreY);
            }
            else
            {
                tiles[coreX, coreY] = TileFlags.up | TileFlags.down | TileFlags.core;
                MazePush(coreX, (coreY - 1));
                MazePush(coreX, (coreY + 1));
            }
        }

        while (stackTop != 0)
        {
            // MazePick moves a random site to the top and pops it, so xStack[stackTop] below is
            // the picked site, not the one last pushed.
            MazePick();
            int baseX = xStack[stackTop];
            int baseY = yStack[stackTop];
            variety = 0;
            // Candidate targets lie two tiles away, so the tile between them can become the
            // connecting wall.
            if (MazeJudge(coreX, coreY, radiusX, radiusY, (baseX + 2), baseY)) { directions[variety++] = Direction.right; }
            if (MazeJudge(coreX, coreY, radiusX, radiusY, baseX, (baseY + 2))) { directions[variety++] = Direction.up; }
            if (MazeJudge(coreX, coreY, radiusX, radiusY, (baseX - 2), baseY)) { directions[variety++] = Direction.left; }
            if (MazeJudge(coreX, coreY, radiusX, radiusY, baseX, (baseY - 2))) { directions[variety++] = Direction.down; }
            if (variety > 0)
            {
                // The epsilon keeps the index below variety even when Random.value is 1; with
                // variety = 3 this gives floor(2.99999) = 2.
                MazeMoveAndPush(baseX, baseY, directions[Mathf.FloorToInt(Random.value * (variety - 1e-05f))]);
                // The site goes back on the stack only while it still has a free direction; a site
                // with none is dropped, and this lets the loop end.
                MazePush(baseX, baseY);
            }
        }
        //タイル角のH型対応
        JoinTiles((coreX - radiusX), (coreY - radiusY), (coreX + radiusX), (coreY + radiusY));

        //マップのタイルは正方格子なので，配置できる場所は「格子の十字の中央」のみ。
        //タイル角のH型には壁を置けない構造。以下はデバッグ的措置。

        if (isBoss)
        {
            // This visits only the four diagonal tiles next to the boss core (i and j step by 2)
            // and fills those still empty with a plain wall.
            for(int i = coreX - 1; i < coreX + 2; i += 2)
            {
                for(int j = coreY - 1; j < coreY + 2; j += 2)
                {
                    if(tiles[i,j] == TileFlags.space)
                    {
                        tiles[i, j] = TileFlags.wall;
                    }
                }
            }
        }
        
    }
    //ここまでで壁位置を決めて、次は繋げて壁を作る。

    private void JoinTiles(int left, int bottom, int right, int top)
    {
        // Only tiles equal to the bare wall flag are rewritten. A rewritten tile stays non-space
        // unless it had no filled neighbours, so the scan order does not change the result.
        for (int i = left; i <= right; i++)
        {
            for(int j = bottom; j <= top; j++)
            {
                if (tiles[i, j] == TileFlags.wall)
                {
                    int num; //隣接する壁ブロックの数を数える箱
                    TileFlags newTile = TileFlags.space;

                    num = 0;
                    if (j > 0 && tiles[i, (j - 1)] != TileFlags.space)
                    {
                        newTile |= TileFlags.down;
                        num++;
                    }

                    if (i < (WIDTH_TILES - 1) && tiles[i + 1, j] != TileFlags.space)
                    {
                        newTile |= TileFlags.right;
                        num++;
                    }
                    if (j < HEIGHT_TILES - 1 && tiles[i, j + 1] != TileFlags.space)
                    {
                        newTile |= TileFlags.up;
                        num++;
                    }

                    if (i > 0 && tiles[i - 1, j] != TileFlags.space)
                    {
                        newTile |= TileFlags.left;
                        num++;
                    }

                    // The wall flag is kept only where two or more neighbours are filled; an end
                    // tile keeps just its single direction flag.
                    if(num > 1)
                    {
                        newTile |= TileFlags.wall;
                    }

                    tiles[i, j] = newTile;

                }
            }
        }
    }

    private void MazePick() {
        int tmp_x;
        int tmp_y;
        // rnd is a uniform index in 0..stackTop-1; when it already equals the new top, no swap is
        // needed.
        int rnd = Mathf.FloorToInt(Random.value * (stackTop - 1e-05f));
        if (rnd != --stackTop)
        {
            tmp_x = xStack[stackTop];
            tmp_y = yStack[stackTop];
            xStack[stackTop] = xStack[rnd];
            yStack[stackTop] = yStack[rnd];
            xStack[rnd] = tmp_x;
            yStack[rnd] = tmp_y;
        }
    }

    private void MazePush(int x, int y) {
        xStack[stackTop] = x;
        yStack[stackTop++] = y;
        // Marking the site as a wall right away makes MazeJudge reject it later, so no site is
        // pushed twice.
        tiles[x, y] = TileFlags.wall;
    }
    private void MazeMoveAndPush(int x, int y, Direction direction) {
        int newX = x;
        int newY = y;
        switch (direction) {
        case Direction.right:
            newX += 2;
            break;
        case Direction.down:
            newY -= 2;
            break;
        case Direction.left:
            newX -= 2;
            break;
        case Direction.up:
            newY += 2;
            break;
        default:
            Debug.Assert(false);
            break;
        }
        MazePush(newX, newY);
        // The midpoint joins the two sites; going from 5 to 7 marks tile 6.
        tiles[(x + newX) >> 1, (y + newY) >> 1] = TileFlags.wall;
    }
    private bool MazeJudge(int coreX, int coreY, int radiusX, int radiusY, int x, int y) {
        // Targets outside the radius rectangle are refused, which also keeps every index inside
        // the cleared, in-range area.
        if (x < coreX - radiusX || x > coreX + radiusX || y < coreY - radiusY || y > coreY + radiusY) { return false; }
        return tiles[x, y] == TileFlags.space;
    }
    /// <summary>
    /// Each site is on the stack at most once at a time, and sites lie on a grid with spacing 2, so
    /// 64×64 = 4096 entries are enough.
    /// </summary>
    private int[] xStack = new int[SITE_STACK_SIZE];
    private int[] yStack = new int[SITE_STACK_SIZE];
    private int stackTop;
}
