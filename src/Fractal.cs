/*
 * Base for the fractal types: the static list holds one Mandelbrot and one Julia, each overriding
 * CalcPixel to give an iteration count per coordinate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fractal
{
    public readonly static List<Fractal> fractals = new List<Fractal>{new Mandelbrot(), new Julia()};
    public virtual string name => "Nom manquant";
    public virtual string constantDescription => "Description manquante";
    public Vector2 lastConstantValue;
    public Vector2 constant;

    public virtual int CalcPixel(Vector2 coord)
    {
        throw new NotImplementedException();
    }
}
