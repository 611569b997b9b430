using Proyecto26;
using UnityEngine;

public class ExamShot
{
    public string data;
    public string annotation;
    /// <summary>
    /// Two points, X1,Y1 and X2,Y2, each coordinate held as text.
    /// </summary>
    public string zoneX1; // définit le point de la zone
    public string zoneY1;
    public string zoneX2;
    public string zoneY2;
}
