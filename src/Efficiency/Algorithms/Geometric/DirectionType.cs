/*
 * Lists four direction relations: Same, Opposite, Diagonal and Perpendicualr.
 */
namespace WelraDex.Efalg5GeometrischeAlgo
{
    public enum DirectionType
    {
        Same,
        Opposite,
        Diagonal,
        Perpendicualr
    }
}
