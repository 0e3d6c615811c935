/*
 * Rounds a number toward zero, or away from zero when ceil is set, to a multiple of one twentieth
 * of the power of ten at or above its magnitude.
 */
namespace DrateZa
{
    public static class Extensions
    {
        public static double NiceNumber(this double val, bool ceil = false)
        {
            if (val == 0) return val;
            var valAbs = val;
            if (val < 0) valAbs = -val;
            double f, f1;
            f = valAbs;
            f1 = 1.0;
            if (f > 1)
            {
                while (f / f1 > 1.0) f1 *= 10.0;
            }
            else
            while (f / f1 <= 0.1) f1 /= 10.0;
            f1 /= 20;

            // For 37 the step is 5, giving 35, or 40 with ceil; an exact multiple still moves up
            // with ceil, so 40 gives 45.
            valAbs = valAbs - valAbs % f1 + (ceil? f1 : 0);
            if (val < 0) valAbs = -valAbs;
            return valAbs;
        }
    }
}
