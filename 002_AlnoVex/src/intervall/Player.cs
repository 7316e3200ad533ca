using System;

namespace AlnoVex.intervall
{
    // Delegate for setting the speed
    public delegate void SetSpeed(int speed);
}
