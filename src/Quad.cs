namespace UyghurEditPP
{
    /// <summary>Töt qimmetlik qurulma: orun (X, Y) we ikki yönilish (sx, sy).</summary>
    public struct Quad<T1, T2, T3, T4>
    {
        public T1 X;
        public T2 Y;
        public T3 sx;
        public T4 sy;

        public Quad(T1 x, T2 y, T3 sx, T4 sy)
        {
            X = x;
            Y = y;
            this.sx = sx;
            this.sy = sy;
        }
    }
}
