/*
 * Mandelbrot and Julia iterate z = z² + c on Vector2 pairs treated as complex numbers and return
 * the iteration at which z strays more than the generator's tolerance from its start, or
 * nbIterations - 1 if it never does.
 */
using UnityEngine;
using System.Numerics;
using System;
using Vector2 = UnityEngine.Vector2;

public class Mandelbrot : Fractal
{
    public override string name => "Mandelbrot";
    public override string constantDescription => "Valeur de 1<sup>er</sup> élément de la suite (Z<sub>0</sub>)";

    public override int CalcPixel(Vector2 coord)
    {
        Vector2 i = constant;
        for (int n = 0; n < generator.generatorInstance.nbIterations; n++)
        {
            i = new Vector2(i.x * i.x - i.y * i.y, 2 * i.x * i.y) + coord; // formule
            // Uses the sum of absolute coordinate differences from Z0, not the Euclidean distance
            // that Julia uses.
            if ((Math.Abs((i-constant).x) + Math.Abs((i - constant).y)) > generator.generatorInstance.tolerance) 
            {
                return n;
            }
        }
        return generator.generatorInstance.nbIterations - 1;
    }
}

public class Julia : Fractal
{
    public override string name => "Julia";
    public override string constantDescription => "Valeur de la constante C:";

    public override int CalcPixel(Vector2 coord)
    {
        // With coord (0,0), constant (1,0) and tolerance 2, z goes (1,0), (2,0), (5,0), so the
        // result is 2.
        Vector2 i = coord;
        for (int n = 0; n < generator.generatorInstance.nbIterations; n++)
        {
            i = new Vector2(i.x * i.x - i.y * i.y, 2 * i.x * i.y) + constant; // formule
            Vector2 delta = i - coord;
            if (delta.magnitude > generator.generatorInstance.tolerance)
            {
                return n;
            }
        }
        return generator.generatorInstance.nbIterations - 1;
    }
}
