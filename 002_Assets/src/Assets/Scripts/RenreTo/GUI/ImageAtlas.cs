/*
 * Shows one cell of a sprite sheet by drawing the whole texture scaled and shifted inside a
 * clipping group. The sheet is a grid of rows by columns, and Direction sets how image indices
 * run: Row fills a row left to right before going to the next row, while Column fills a column top
 * to bottom. The current cell is kept as currentRow and currentColumn, and last holds the cell of
 * the final image, derived from the image count and the direction. NextImage and PreviousImage
 * step through cells in that order and wrap at the ends only when loop is set. Set the direction
 * before SetColumns, SetRows or SetNumberOfImages, because last is computed with the direction in
 * force at that time.
 */
using UnityEngine;

namespace RenreTo.GUI
{
    public class ImageAtlas : Image
    {
        public enum Direction
        {
            Row,
            Column
        }

        protected int columns = 1;
        protected int rows = 1;

        protected int currentColumn = 0;
        protected int currentRow = 0;

        protected ImageAtlas.Direction direction = ImageAtlas.Direction.Column;
        /// <summary>
        /// Can be less than rows times columns when the last row or column is only partly filled;
        /// SetColumns and SetRows reset it to the full grid.
        /// </summary>
        protected int numberOfImages = 0;

        protected int currentImage = 0;
        protected bool loop = false;

        protected float textureWidth = 0f;
        protected float textureHeight = 0f;
        private float textureOffsetX = 0f;
        private float textureOffsetY = 0f;
        /// <summary>
        /// x is the row and y the column of the final image, used as the stop point when stepping
        /// forward and the target when wrapping backward.
        /// </summary>
        private Vector2 last;

        public ImageAtlas(string name) : base(name)
        {
            this.columns = 1;
            this.rows = 1;
        }

        public ImageAtlas(string name, string path) : base(name, path)
        {
            this.columns = 1;
            this.rows = 1;
        }

        public void SetDirection(ImageAtlas.Direction direction)
        {
            this.direction = direction;
        }


        public ImageAtlas.Direction GetDirection()
        {
            return this.direction;
        }

        public void SetLoop(bool isAcyclic)
        {
            this.loop = isAcyclic;
        }

        public bool SetLoop()
        {
            return this.loop;
        }

        /// <summary>
        /// Resets the image count to the full grid, so a partial count must be set again with
        /// SetNumberOfImages afterward.
        /// </summary>
        public void SetColumns(int c)
        {
            this.columns = c;
            this.SetNumberOfImages(this.columns * this.rows);
        }

        public int GetColumns()
        {
            return this.columns;
        }

        public void SetRows(int r)
        {
            this.rows = r;
            this.SetNumberOfImages(this.columns * this.rows);
        }

        /// <summary>
        /// Converts a zero-based index into a row and column in the current direction; the Vector2
        /// carries row in x and column in y.
        /// </summary>
        public void SetCurrentImage(int indexImage)
        {
            this.currentImage = indexImage;
            // The arithmetic below uses a one-based position so that the last cell of a row or
            // column divides evenly.
            indexImage += 1;

            Vector2 position;

            // Row order with 4 columns: index 5 becomes 6, remainder 2, giving row 1, column 1;
            // index 7 becomes 8, which divides evenly, giving row 1, column 3.
            if (this.direction == ImageAtlas.Direction.Row)
            {
                if (indexImage % this.columns == 0)
                    position = new Vector2(indexImage / this.columns - 1, this.columns - 1);
                else
                    position = new Vector2(indexImage / this.columns, indexImage % this.columns - 1);
            }
            else
            {
                // Column order with 3 rows: index 4 becomes 5, remainder 2, giving row 1, column
                // 1; index 5 becomes 6, giving row 2, column 1.
                if (indexImage % this.rows == 0)
                    position = new Vector2(this.rows - 1, indexImage / this.rows - 1);
                else
                    position = new Vector2(indexImage % this.rows - 1, indexImage / this.rows);
            }

            this.currentRow = (int)position.x;
            this.currentColumn = (int)position.y;
        }

        /// <summary>
        /// The inverse of SetCurrentImage: row 1, column 3 with 4 columns in row order gives 7, and
        /// the result is stored back into currentImage.
        /// </summary>
        public int GetIndexCurrentImage()
        {
            if (this.direction == ImageAtlas.Direction.Row)
                currentImage = this.currentRow * this.columns + this.currentColumn;
            else
                currentImage = this.currentColumn * this.rows + this.currentRow;

            return this.currentImage;
        }


        public int GetRows()
        {
            return this.rows;
        }

        public void SetCurrentColumn(int newCurrentColumn)
        {
            this.currentColumn = newCurrentColumn;
        }

        public int GetCurrentColumn()
        {
            return this.currentColumn;
        }

        public void SetCurrentRow(int newCurrentRow)
        {
            this.currentRow = newCurrentRow;
        }

        public int GetCurrentRow()
        {
            return this.currentRow;
        }

        /// <summary>
        /// Works out last the same way SetCurrentImage does, using the count as the one-based
        /// position of the final image.
        /// </summary>
        public void SetNumberOfImages(int numberOfImages)
        {
            this.numberOfImages = numberOfImages;

            if (this.direction == ImageAtlas.Direction.Row)
            {
                // 10 images over 4 columns leave remainder 2, so the last cell is row 2, column 1,
                // which is index 9.
                if (this.numberOfImages % this.columns == 0)
                    this.last = new Vector2(this.numberOfImages / this.columns - 1, this.columns - 1);
                else
                    this.last = new Vector2(this.numberOfImages / this.columns, this.numberOfImages % this.columns - 1);
            }
            else
            {
                if (this.numberOfImages % this.rows == 0)
                    this.last = new Vector2(this.rows - 1, this.numberOfImages / this.rows - 1);
                else
                    this.last = new Vector2(this.numberOfImages % this.rows - 1, this.numberOfImages / this.rows);
            }
        }

        public int GetNumberOfImages()
        {
            return this.numberOfImages;
        }

        /// <summary>
        /// Steps down the current column and moves to the top of the next column after the bottom
        /// row; at the last cell it wraps to the first only when loop is set, otherwise it stays
        /// put.
        /// </summary>
        private void NextImageColumnDirection()
        {
            // The cell counts as before the end when either its row or its column is still below
            // last's.
            if (this.currentRow < this.last.x || this.currentColumn < this.last.y)
            {
                this.currentRow++;

                if (this.currentRow >= this.rows)
                {
                    this.currentRow = 0;
                    this.currentColumn++;
                }
            }
            else if (this.loop)
            {
                this.currentRow = 0;
                this.currentColumn = 0;
            }
        }

        /// <summary>
        /// Steps along the current row and moves to the start of the next row after the last
        /// column; at the end it wraps only when loop is set.
        /// </summary>
        private void NextImageRowDirection()
        {
            if (this.currentRow < this.last.x || this.currentColumn < this.last.y)
            {
                this.currentColumn++;

                if (this.currentColumn >= this.columns)
                {
                    this.currentColumn = 0;
                    this.currentRow++;
                }
            }
            else if (this.loop)
            {
                this.currentRow = 0;
                this.currentColumn = 0;
            }
        }

        /// <summary>
        /// Steps up the column and moves to the bottom of the previous column past the top row;
        /// from the first cell it jumps to last only when loop is set.
        /// </summary>
        private void PreviousImageColumnDirection()
        {
            if (this.currentRow != 0 || this.currentColumn != 0)
            {
                this.currentRow--;

                if (this.currentRow == -1)
                {
                    this.currentRow = this.rows - 1;
                    this.currentColumn--;
                }
            }
            else if (this.loop)
            {
                this.currentRow = (int)this.last.x;
                this.currentColumn = (int)this.last.y;
            }
        }

        /// <summary>
        /// Steps back along the row and moves to the end of the previous row past the first column;
        /// from the first cell it jumps to last only when loop is set.
        /// </summary>
        private void PreviousImageRowDirection()
        {
            if (this.currentRow != 0 || this.currentColumn != 0)
            {
                this.currentColumn--;

                if (this.currentColumn == -1)
                {
                    this.currentRow--;
                    this.currentColumn = this.columns - 1;
                }
            }
            else if (this.loop)
            {
                this.currentRow = (int)this.last.x;
                this.currentColumn = (int)this.last.y;
            }
        }

        public void NextImage()
        {
            if (this.direction == ImageAtlas.Direction.Row)
                this.NextImageRowDirection();
            else
                this.NextImageColumnDirection();
        }

        public void PreviousImage()
        {
            if (this.direction == ImageAtlas.Direction.Row)
                this.PreviousImageRowDirection();
            else
                this.PreviousImageColumnDirection();
        }

        /// <summary>
        /// Nothing is drawn without an image.
        /// </summary>
        protected override void DrawWidget()
        {
            if (this.image == null)
                return;

            Rect rect = this.GetRect();
            // With a 64 by 64 rect, 4 columns and 2 rows, the texture is drawn 256 by 128; at
            // column 1, row 1 it is shifted to -64, -64, so only that cell shows.
            this.textureWidth = rect.width * this.columns;
            this.textureHeight = rect.height * this.rows;
            this.textureOffsetX = -rect.width * this.currentColumn;
            this.textureOffsetY = -rect.height * this.currentRow;

            // BeginGroup clips drawing to the widget rect and makes the shifted texture's
            // coordinates relative to it, so neighbouring cells stay hidden.
            UnityEngine.GUI.BeginGroup(rect);
            UnityEngine.GUI.DrawTexture(new Rect(this.textureOffsetX, this.textureOffsetY, this.textureWidth, this.textureHeight), this.image, this.scaleMode, this.alphaBlend);
            UnityEngine.GUI.EndGroup();
        }
    }
}
