/*
 * A Unity component that draws buttons for exercising the LogNCrash API. Init attaches
 * ExceptionCallback and sets up logging. The other buttons send messages at each level, add or
 * remove a custom field, or throw exceptions that are either left uncaught or caught and passed to
 * the Send methods. ExceptionCallback only echoes what LogNCrashCallBack reports to the Unity
 * console.
 */
using UnityEngine;
using System.Collections.Generic;
using Toast.LogNCrash;
using Toast.LogNCrash.Implementation;

namespace Toast.LogNCrash
{
public class SampleScript : MonoBehaviour {
    
    public int WarnNumber;
    
    public string BodyMessage;

    /// <summary>
    /// Matches LogNCrashCallBack._ExceptionDelegate and writes each argument to the console, with
    /// one key=value line per header entry.
    /// </summary>
    public void ExceptionCallback(string type, string condition, 
                                  string stackTrace, JSONNode data, 
                                  Dictionary<string, string> head,
                                  string result, string error)
    {
        Debug.Log("type : " + type);
        Debug.Log("condition : " + condition);
        Debug.Log("stackTrace : " + stackTrace);
        Debug.Log("data : " + data.ToString());
        Debug.Log("result : " + result);

        if (head.Count > 0) {
            foreach (var item in head) 
            {
                Debug.Log(item.Key + "=" + item.Value);
            }
        }
        
        Debug.Log("error : " + error);
    }

    void Start() 
    {

    }

    /// <summary>
    /// Function1 through Function4 only call one another, so the exception raised in Function4
    /// carries a stack trace four calls deep.
    /// </summary>
    void Function1() 
    {
        Function2();
    }
    
    void Function2() 
    {
        Function3();
    }
    
    void Function3() 
    {
        Function4();
    }
    
    void Function4() 
    {              
        // New int arrays start at zero, so the next line divides 1 by 0 and throws
        // DivideByZeroException, which is not caught here.
        int[] arry = new int[1];
        arry[0] = 1 / arry[0];
    }


    /// <summary>
    /// Sends 20 info messages numbered 0 to 19, yielding a 0.001-second WaitForSeconds after each.
    /// Unity resumes such a wait no sooner than the next frame.
    /// </summary>
    System.Collections.IEnumerator PlayDeath() {
        for(int i = 0; i < 20; ++i) {
            LogNCrash.SendInfo("LogNCrash SendMessage : " + i);

            yield return new WaitForSeconds(0.001f);
        }
    }

    void Update() 
    {
    }

    void OnGUI()
    {   
        if(GUI.Button(new Rect(15, 0, 200, 80), "Init"))
        {   
            // Each press adds the handler again, so after two presses ExceptionCallback runs twice
            // per report.
            LogNCrashCallBack.ExceptionDelegate += 
                new LogNCrashCallBack._ExceptionDelegate(ExceptionCallback);
            LogNCrash.Initialize();
            LogNCrash.SetLogType("custom-type");
            LogNCrash.SetLogSource("custom-Source");
            LogNCrash.SetUserID("tester");
        }
        if(GUI.Button(new Rect(15, 85, 200, 80), "DivideByZeroException"))
        {   
            Function1();
        }   
        if(GUI.Button(new Rect(15, 170, 200, 80), "NULLPointException"))
        {   
            // Indexing a null array throws NullReferenceException, which is left uncaught.
            int[] arry = null;
            arry[0] = 1;
        }
        if(GUI.Button(new Rect(250, 85, 200, 80), "AddCustomField"))
        {   
            LogNCrash.AddCustomField("AddCustomField", "LogNCrash");
        }   
        if(GUI.Button(new Rect(250, 170, 200, 80), "RemoveCustomField"))
        {   
            LogNCrash.RemoveCustomField("AddCustomField");
        }
        if(GUI.Button(new Rect(250, 0, 200, 80), "SendMessage"))
        {   
            // A null BodyMessage becomes "Hello World" once and stays in the field for later
            // presses.
            if(BodyMessage == null)
            {
                BodyMessage = "Hello World";
            }

            LogNCrash.SendWarn(BodyMessage); 
        }

        if(GUI.Button(new Rect(15, 260, 150, 40), "Handled Info"))
        {   
            // Writing index 1 of a one-element array throws IndexOutOfRangeException. The four
            // buttons below repeat this and differ only in the Send level that receives the caught
            // exception.
            try{
                int[] arry = new int[1];
                arry[1] = 5;
            } catch (System.Exception e)
            {
                LogNCrash.SendInfo("Handled Exception", e);
            }
        }

        if(GUI.Button(new Rect(170, 260, 150, 40), "Handled warn"))
        {   
            try{
                int[] arry = new int[1];
                arry[1] = 5;
            } catch (System.Exception e)
            {
                LogNCrash.SendWarn("Handled Exception", e);
            }
        }

        if(GUI.Button(new Rect(325, 260, 150, 40), "Handled error"))
        {   
            try{
                int[] arry = new int[1];
                arry[1] = 5;
            } catch (System.Exception e)
            {
                LogNCrash.SendError("Handled Exception", e);
            }
        }

        if(GUI.Button(new Rect(65, 305, 150, 40), "Handled fatal"))
        {   
            try{
                int[] arry = new int[1];
                arry[1] = 5;
            } catch (System.Exception e)
            {
                LogNCrash.SendFatal("Handled Exception", e);
            }
        }

        if(GUI.Button(new Rect(220, 305, 150, 40), "Handled debug"))
        {   
            try{
                int[] arry = new int[1];
                arry[1] = 5;
            } catch (System.Exception e)
            {
                LogNCrash.SendDebug("Handled Exception", e);
            }
        }

        if(GUI.Button(new Rect(65, 350, 150, 40), "IndexOut"))
        {   
            int[] arry = new int[1];
            arry[1] = 5;
        }

        if(GUI.Button(new Rect(220, 350, 150, 40), "FormatException"))
        {   
            int count = 0;
            // int.Parse throws FormatException on "abc", so the Debug.Log below is never reached.
            count = int.Parse("abc");
            Debug.Log(count);
        }

        if(GUI.Button(new Rect(65, 405, 150, 40), "Warn"))
        {   
            // The value is logged before the increment, so a field left at 0 shows 0 on the first
            // press and 1 on the next.
            Debug.LogWarning("Warn : " + WarnNumber);
            WarnNumber ++;
        }

        if(GUI.Button(new Rect(220, 405, 150, 40), "Error"))
        {    
            Debug.LogError("Error");  
        }
    }
}
}
