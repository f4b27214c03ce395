/*
 * Translates logical control names such as "A", "DPL" or "LX" into Unity legacy Input Manager
 * button and axis names. SetPad, run from Awake, applies a mapping by runtime platform and then,
 * if a joystick is reported, may replace it by matching the first joystick's name. Every mapping
 * lives in static fields shared by all callers. GetAxis, GetButton, GetButtonDown and GetButtonUp
 * read those fields and return 0 or false until padSet is true. Analog D-pads and triggers become
 * button presses through thresholds, and AnalogChange supplies their down and up edges.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour {

	/// <summary>
	/// Unity input names for each control, filled in by the pad-setup methods; a field that a
	/// mapping does not assign keeps its previous value, or null if no mapping has set it.
	/// </summary>
	public static string butX;
	public static string butY;
	public static string butA;
	public static string butB;
	public static string leftStickX;
	public static string leftStickY;
	public static string leftStickPush;
	public static string rightStickX;
	public static string rightStickY;
	public static string rightStickPush;
	public static string dPadX;
	public static string dPadY;
	public static string Dleft;
	public static string Dright;
	public static string Dup;
	public static string Ddown;
	public static string leftTop;
	public static string rightTop;
	public static string leftTrigger;
	public static string rightTrigger;
	public static string leftBottom;
	public static string rightBottom;
	public static string extraButt1;
	public static string extraButt2;

	/// <summary>
	/// When true, the D-pad is read from the dPadX and dPadY axes with a 0.5 threshold instead of
	/// from the Dleft, Dright, Dup and Ddown buttons.
	/// </summary>
	public static bool analogDpad;
	/// <summary>
	/// When true, SLB and SRB are read from the leftTrigger axis with a 0.7 threshold instead of
	/// from the leftBottom and rightBottom buttons.
	/// </summary>
	public static bool analogTriggers;
    public static string gamePadName;
  /// <summary>
  /// Flips which sign of dPadY counts as up when the D-pad is analog.
  /// </summary>
  public static bool invertedYPad;
  /// <summary>
  /// Gate for every query method; only SetPad sets it, and only when at least one joystick is
  /// reported.
  /// </summary>
  public static bool padSet;

	void Awake(){
       SetPad();
	}

  public static bool SetPad()
  {
       // Reset first, so a call with no controller attached makes every query return 0 or false
       // even if an earlier call had found one.
       padSet = false;
       gamePadName = "";
       string[] joystickNames = Input.GetJoystickNames();
       // The platform checks are independent, but only the current platform can match, so at most
       // one default mapping is applied; on other platforms the fields keep whatever they already
       // hold.
       if (Application.platform == RuntimePlatform.OSXEditor)
       {
           SetPS3Pad();
       }
       if (Application.platform == RuntimePlatform.OSXPlayer)
       {
           SetPS3Pad();
       }
       if (Application.platform == RuntimePlatform.WindowsPlayer)
       {
           SetXBoxPad();
       }

       if (Application.platform == RuntimePlatform.Android)
       {
           SetSamsungPAD();
       }

       if (Application.platform == RuntimePlatform.IPhonePlayer)
       {
            SetMocaPad();
       }

      // example Connected Controller: MOCUTE-050_1BF3_300B
      if (joystickNames.Length > 0)
      {
          // Only the first reported joystick is examined. The case-sensitive name checks all run
          // in order, so a name containing both "PLAYSTATION" and "XBOX" ends with the XBox
          // mapping; a name matching none keeps the platform default.
          Debug.Log("Connected Controller: " + joystickNames[0]);
          if (joystickNames[0].Contains("PLAYSTATION"))
          {
              SetPS3Pad();
          }
          if (joystickNames[0].Contains("XBOX"))
          {
              SetXBoxPad();
          }
          if (joystickNames[0].Contains("Samsung"))
          {
              SetSamsungPAD();
          }
          // Any reported joystick enables queries, whether or not its name matched.
          padSet = true;
          return true;
      }
     
     
      Debug.Log("Controller not Connected");
      return false;
  }


	/// <summary>
	/// Returns 0 for unknown names and while padSet is false; LT and RT come straight from the
	/// trigger axes.
	/// </summary>
	public static float GetAxis(string axisName, int playerNumber){
            if (!padSet) { return 0f; }
			if (axisName == "LX") { return Input.GetAxis(leftStickX);}
			// Y axes are returned negated, so a raw 0.8 from leftStickY comes back as -0.8.
			if (axisName == "LY") { return -Input.GetAxis(leftStickY);}
			if (axisName == "RX") { return Input.GetAxis(rightStickX);}
			if (axisName == "RY") { return -Input.GetAxis(rightStickY);}
			if (axisName == "LT") { return Input.GetAxis(leftTrigger);}
			if (axisName == "RT") { return Input.GetAxis(rightTrigger);}
			return 0f;
	}

    /// <summary>
    /// Names are checked in a fixed order and the first match returns; any name outside the listed
    /// set returns false.
    /// </summary>
    public static bool GetButton(string buttonName, int playerNumber)
    {
        if (!padSet) { return false; }
        if (analogDpad)
        {
            // Below -0.5 is left and above 0.5 is right, so -0.3 reports neither.
            float dPadVal = Input.GetAxis(dPadX);
            if (buttonName == "DPL") { if (dPadVal<-0.5){return true;}else{return false;} }
            if (buttonName == "DPR") { if (dPadVal > 0.5) { return true; } else { return false; } }
            // The Y axis is read only once the name is known not to be DPL or DPR.
            dPadVal = Input.GetAxis(dPadY);
            
            // With invertedYPad a positive value means up; otherwise -0.9 is DPU and 0.9 is DPD.
            if (invertedYPad)
            {
                if (buttonName == "DPU") { if (dPadVal > 0.5) { return true; } else { return false; } }
                if (buttonName == "DPD") { if (dPadVal < -0.5) { return true; } else { return false; } }
            }
            else
            {
                if (buttonName == "DPU") { if (dPadVal < -0.5) { return true; } else { return false; } }
                if (buttonName == "DPD") { if (dPadVal > 0.5) { return true; } else { return false; } }
            }
        }
        else
        {
            if (buttonName == "DPL") { return Input.GetButton(Dleft); }
            if (buttonName == "DPR") { return Input.GetButton(Dright); }
            if (buttonName == "DPU") { return Input.GetButton(Dup); }
            if (buttonName == "DPD") { return Input.GetButton(Ddown); }
        }

        if (buttonName == "A") { return Input.GetButton(butA); }
        if (buttonName == "X") { return Input.GetButton(butX); }
        if (buttonName == "Y") { return Input.GetButton(butY); }
        if (buttonName == "B") { return Input.GetButton(butB); }


        if (buttonName == "SLT") { return Input.GetButton(leftTop); }
        if (buttonName == "SRT") { return Input.GetButton(rightTop); }
        if (analogTriggers)
        {
            // SLB and SRB both read the leftTrigger axis, split by sign: above 0.7 is SLB and
            // below -0.7 is SRB, so -0.9 presses SRB only.
            float val = Input.GetAxis(leftTrigger);
            if (buttonName == "SLB") { if (val > 0.7) { return true; } else { return false; } }
            if (buttonName == "SRB") { if (val < -0.7) { return true; } else { return false; } }
        }
        else
        {
            if (buttonName == "SLB") { return Input.GetButton(leftBottom); }
            if (buttonName == "SRB") { return Input.GetButton(rightBottom); }
        }

        if (buttonName == "L3") { return Input.GetButton(leftStickPush); }
        if (buttonName == "R3") { return Input.GetButton(rightStickPush); }
        if (buttonName == "X1") { return Input.GetButton(extraButt1); }
        if (buttonName == "X2") { return Input.GetButton(extraButt2); }

        return false;

    }

    /// <summary>
    /// Same name order as GetButton, but digital buttons report only the frame they go down, and
    /// analog ones call AnalogChange with down set to true, sharing each direction's entry with
    /// GetButtonUp.
    /// </summary>
    public static bool GetButtonDown(string buttonName, int playerNumber)
    {
        if (!padSet) { return false; }
        if (analogDpad)
        {
            float dPadVal = Input.GetAxis(dPadX);
            if (buttonName == "DPL") { return AnalogChange("DPL", dPadVal < -0.5, true); }
            if (buttonName == "DPR") { return AnalogChange("DPR", dPadVal > 0.5, true); }
            dPadVal = Input.GetAxis(dPadY);
            if (invertedYPad)
            {
                if (buttonName == "DPU") { return AnalogChange("DPU", dPadVal > 0.5, true); }
                if (buttonName == "DPD") { return AnalogChange("DPD", dPadVal < -0.5, true); }
            }
            else
            {
                if (buttonName == "DPU") { return AnalogChange("DPU", dPadVal < -0.5, true); }
                if (buttonName == "DPD") { return AnalogChange("DPD", dPadVal > 0.5, true); }
            }
        }
        else
        {
            if (buttonName == "DPL") { return Input.GetButtonDown(Dleft); }
            if (buttonName == "DPR") { return Input.GetButtonDown(Dright); }
            if (buttonName == "DPU") { return Input.GetButtonDown(Dup); }
            if (buttonName == "DPD") { return Input.GetButtonDown(Ddown); }
        }

        if (buttonName == "A") { return Input.GetButtonDown(butA); }
        if (buttonName == "X") { return Input.GetButtonDown(butX); }
        if (buttonName == "Y") { return Input.GetButtonDown(butY); }
        if (buttonName == "B") { return Input.GetButtonDown(butB); }


        if (buttonName == "SLT") { return Input.GetButtonDown(leftTop); }
        if (buttonName == "SRT") { return Input.GetButtonDown(rightTop); }
        if (analogTriggers)
        {
            float val = Input.GetAxis(leftTrigger);
            if (buttonName == "SLB") { return AnalogChange("SLB", val > 0.7, true); }
            if (buttonName == "SRB") { return AnalogChange("SRB", val < -0.7, true); }
        }
        else
        {
            if (buttonName == "SLB") { return Input.GetButtonDown(leftBottom); }
            if (buttonName == "SRB") { return Input.GetButtonDown(rightBottom); }
        }

        if (buttonName == "L3") { return Input.GetButtonDown(leftStickPush); }
        if (buttonName == "R3") { return Input.GetButtonDown(rightStickPush); }
        if (buttonName == "X1") { return Input.GetButtonDown(extraButt1); }
        if (buttonName == "X2") { return Input.GetButtonDown(extraButt2); }

        return false;

    }

    /// <summary>
    /// Mirror of GetButtonDown: AnalogChange is called with down set to false, so it is true only
    /// in the frame an analog direction or trigger stops being held.
    /// </summary>
    public static bool GetButtonUp(string buttonName, int playerNumber)
    {
        if (!padSet) { return false; }
        if (analogDpad)
        {
            float dPadVal = Input.GetAxis(dPadX);
            if (buttonName == "DPL") { return AnalogChange("DPL", dPadVal < -0.5, false); }
            if (buttonName == "DPR") { return AnalogChange("DPR", dPadVal > 0.5, false); }
            dPadVal = Input.GetAxis(dPadY);
            if (invertedYPad)
            {
                if (buttonName == "DPU") { return AnalogChange("DPU", dPadVal > 0.5, false); }
                if (buttonName == "DPD") { return AnalogChange("DPD", dPadVal < -0.5, false); }
            }
            else
            {
                if (buttonName == "DPU") { return AnalogChange("DPU", dPadVal < -0.5, false); }
                if (buttonName == "DPD") { return AnalogChange("DPD", dPadVal > 0.5, false); }
            }
        }
        else
        {
            if (buttonName == "DPL") { return Input.GetButtonUp(Dleft); }
            if (buttonName == "DPR") { return Input.GetButtonUp(Dright); }
            if (buttonName == "DPU") { return Input.GetButtonUp(Dup); }
            if (buttonName == "DPD") { return Input.GetButtonUp(Ddown); }
        }

        if (buttonName == "A") { return Input.GetButtonUp(butA); }
        if (buttonName == "X") { return Input.GetButtonUp(butX); }
        if (buttonName == "Y") { return Input.GetButtonUp(butY); }
        if (buttonName == "B") { return Input.GetButtonUp(butB); }


        if (buttonName == "SLT") { return Input.GetButtonUp(leftTop); }
        if (buttonName == "SRT") { return Input.GetButtonUp(rightTop); }
        if (analogTriggers)
        {
            float val = Input.GetAxis(leftTrigger);
            if (buttonName == "SLB") { return AnalogChange("SLB", val > 0.7, false); }
            if (buttonName == "SRB") { return AnalogChange("SRB", val < -0.7, false); }
        }
        else
        {
            if (buttonName == "SLB") { return Input.GetButtonUp(leftBottom); }
            if (buttonName == "SRB") { return Input.GetButtonUp(rightBottom); }
        }

        if (buttonName == "L3") { return Input.GetButtonUp(leftStickPush); }
        if (buttonName == "R3") { return Input.GetButtonUp(rightStickPush); }
        if (buttonName == "X1") { return Input.GetButtonUp(extraButt1); }
        if (buttonName == "X2") { return Input.GetButtonUp(extraButt2); }

        return false;

    }

    // Analog D-pad directions and triggers: the frame each was last read, and whether it was held in
    // the frame before that and in that frame.
    static Dictionary<string, (int frame, bool before, bool now)> analogStates = new Dictionary<string, (int frame, bool before, bool now)>();

    // Down (or up) only in the frame an analog button's held state changes, as for a digital button.
    static bool AnalogChange(string buttonName, bool held, bool down)
    {
        // The first read of a name in a frame moves the last stored held state into before and
        // stores the new one; later reads in the same frame reuse that entry, so down and up
        // queries agree. A missing entry starts as not held. Because before is the state at the
        // last read, a control left unread for some frames is compared with that older read.
        if (!analogStates.TryGetValue(buttonName, out var state) || state.frame != Time.frameCount)
        {
            state = (Time.frameCount, state.now, held);
            analogStates[buttonName] = state;
        }
        // Example: DPL was not held at its last read, and in frame 10 the axis is -0.8, so the
        // entry becomes (10, false, true); a down query returns true and an up query false. In
        // frame 11, still held, the entry is (11, true, true) and both return false.
        return held == down && state.before != held;
    }

    /// <summary>
    /// Analog D-pad on the 5th and 6th axes with normal Y sign, and triggers as buttons 4 and 5;
    /// applied on Android and for names containing "Samsung".
    /// </summary>
    static void SetSamsungPAD()
    {
       

        gamePadName = "Amazon";
        butX = "joystick button 2";
        butY = "joystick button 3";
        butA = "joystick button 0";
        butB = "joystick button 1";
        leftStickX = "X axis";
        leftStickY = "Y axis";
        leftStickPush = "joystick button 8";
        rightStickX = "3rd axis";
        rightStickY = "4th axis";
        rightStickPush = "joystick button 9";

        analogDpad = true;
        invertedYPad = false;

        dPadX = "5th axis";
        dPadY = "6th axis";

        analogTriggers = false;
        

        leftTop = "joystick button 6";
        rightTop = "joystick button 7";
        leftBottom = "joystick button 4";
        rightBottom = "joystick button 5";

        extraButt1 = "joystick button 10";
        extraButt2 = "joystick button 11";
    }

    /// <summary>
    /// Digital D-pad on buttons 4 to 7 and digital triggers; applied in the macOS editor and player
    /// and for names containing "PLAYSTATION".
    /// </summary>
    static void SetPS3Pad()
    {
        gamePadName = "PlayStation";
        butX = "joystick button 15";
        butY = "joystick button 12";
        butA = "joystick button 14";
        butB = "joystick button 13";
        leftStickX = "X axis";
        leftStickY = "Y axis";
        leftStickPush = "joystick button 1";
        rightStickX = "3rd axis";
        rightStickY = "4th axis";
        rightStickPush = "joystick button 2";

        analogDpad = false;
        invertedYPad = false;

        Dleft = "joystick button 7";
        Dright = "joystick button 5";
        Dup = "joystick button 4";
        Ddown = "joystick button 6";

        leftTop = "joystick button 10";
        rightTop = "joystick button 11";

        analogTriggers = false;
        leftBottom = "joystick button 8";
        rightBottom = "joystick button 9";

        extraButt1 = "joystick button 0";
        extraButt2 = "joystick button 3";
    }

    /// <summary>
    /// Analog D-pad with inverted Y and analog triggers; applied on the Windows player and for
    /// names containing "XBOX".
    /// </summary>
    static void SetXBoxPad()
    {
        gamePadName = "XBox";
        butX = "joystick button 2";
        butY = "joystick button 3";
        butA = "joystick button 0";
        butB = "joystick button 1";
        leftStickX = "X axis";
        leftStickY = "Y axis";
        leftStickPush = "joystick button 8";
        rightStickX = "4rd axis";
        rightStickY = "5th axis";
        rightStickPush = "joystick button 9";

        analogDpad = true;
        invertedYPad = true;

        dPadX = "6th axis";
        dPadY = "7th axis";

        leftTop = "joystick button 4";
        rightTop = "joystick button 5";

        analogTriggers = true;
        leftTrigger = "3rd axis";
        // Both trigger names point at one axis, so GetAxis returns the same value for "LT" and
        // "RT", while the button queries split it by sign.
        rightTrigger = "3rd axis";

        extraButt1 = "joystick button 6";
        extraButt2 = "joystick button 7";
    }

    /// <summary>
    /// Applied on iPhone. It leaves gamePadName, invertedYPad, analogTriggers and the trigger axes
    /// unchanged; with analogTriggers still false, SLB and SRB read buttons 10 and 11.
    /// </summary>
    static void SetMocaPad()
    {
        butX = "joystick button 15";
        butY = "joystick button 12";
        butA = "joystick button 14";
        butB = "joystick button 13";
        leftStickX = "X axis";
        leftStickY = "Y axis";
        leftStickPush = "joystick button 1";
        rightStickX = "3rd axis";
        rightStickY = "4th axis";
        rightStickPush = "joystick button 2";

        analogDpad = false;

        Dleft = "joystick button 7";
        Dright = "joystick button 5";
        Dup = "joystick button 4";
        Ddown = "joystick button 6";

        leftTop = "joystick button 8";
        rightTop = "joystick button 9";

        leftBottom = "joystick button 10";
        rightBottom = "joystick button 11";

        extraButt1 = "joystick button 0";
        extraButt2 = "joystick button 3";
    }
}
