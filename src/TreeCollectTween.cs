/*
 * Plays a short punch animation on a collected resource object, chosen by the name of its parent.
 * Names in RotateArray get a world-space z rotation punch with elastic easing, and all others get
 * a local y scale punch with bounce easing. Each call first rewrites the shared static timing and
 * scale ranges, so neither kind keeps the other's settings.
 */
using System.Collections;
using System.Linq;
using UnityEngine;


public class TreeCollectTween
{
     public static float ANGLE_MIN_ROTATE = 7;
     public static float ANGLE_MAX_ROTATE = 12;
     
     public static float ROTATE_TIME_MIN = 1.75f;
     public static float ROTATE_TIME_MAX = 3f;
     
    public static float MIN_SCALE =-0.075f;
    public static float MAX_SCALE =-0.025f;
    
    private static float curTime = 0;
    
    private static string[] RotateArray = {
        "5",
        "8",
        "9",
        "10",
        "220",
        "221",
        "222",
        "223",
        "224",
        "225",
        "278",
        "279",
        "280",
        "330",
        "349",
        "350",
        "351",
        "793",
        "795",
        "796",
        "799",
        "872",
        "874",
        "875",
        "1052",
        "1053",
        "1054",
        "1055",
        "1056",
        "1057",
        "1243",
        "1244",
        "1245",
        "1438",
        "1439",
        "1440",
        "1611",
        "1612",
        "1613",
        "1732",
        "1733",
        "1734",
        "1744",
        "1745",
        "1746",
    };

    public static void AnimateResource(GameObject go)
    {
        var name = go.transform.parent.name;
        // TrimEnd removes any trailing characters from the set in "(Clone)", not the exact suffix;
        // "221(Clone)" becomes "221".
        name = name.TrimEnd("(Clone)".ToCharArray());
        
        var rotate = RotateArray.Contains(name);
        if (rotate)
        {
            ROTATE_TIME_MIN = 1.75f;
            ROTATE_TIME_MAX = 3f;

            MIN_SCALE = -0.075f;
            MAX_SCALE = -0.025f;
            
            RotateResource(go);
        }
        else
        {
            ROTATE_TIME_MIN = 1f;
            ROTATE_TIME_MAX = 1.5f;
            
            MIN_SCALE = -0.1f;
            MAX_SCALE = -0.05f;
            ScaleResource(go);
        }
    }

    private static void RotateResource(GameObject go)
    {
        Hashtable hash = new Hashtable();
        float rotation = Random.Range(ANGLE_MIN_ROTATE, ANGLE_MAX_ROTATE);
        // The int overload excludes its upper bound, so rand is 0 or 1 and the angle keeps or
        // flips its sign with equal chance.
        int rand = Random.Range(0, 2);
        rotation = rand == 0 ? rotation : -rotation;
        
        float time = Random.Range(ROTATE_TIME_MIN, ROTATE_TIME_MAX);
        curTime = time;
        hash.Add("z", rotation);
        hash.Add("islocal", false);
        hash.Add("time", time);
        hash.Add("easetype", iTween.EaseType.easeInOutElastic);
        iTween.PunchRotation(go, hash);
    }
    
    private static void ScaleResource(GameObject go)
    {
        Hashtable hash = new Hashtable();
        // Both scale bounds are negative, so the y punch squashes the object downward before it
        // springs back.
        float scale = Random.Range(MIN_SCALE, MAX_SCALE);       
        curTime = Random.Range(ROTATE_TIME_MIN, ROTATE_TIME_MAX);

        float time = curTime;
        hash.Add("y", scale);
        hash.Add("islocal", true);
        hash.Add("time", time);
        hash.Add("easetype", iTween.EaseType.easeInOutBounce);
        iTween.PunchScale(go, hash);
    }
}
