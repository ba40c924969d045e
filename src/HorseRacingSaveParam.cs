/*
 * Serializable data shapes for a race message: a type, a text, and race data holding a camera
 * speed and several lists of integer lists.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class BaseData {
  public int type;
  public string msg;
  public GetData data;
}

[System.Serializable]
public class GetData {
  public RaceData RaceInfo;
}

[System.Serializable]
public class PhaseData {
  public List<int> HorseList;
}

[System.Serializable]
public class HorseData {
  public List<int> HorseList;
}

[System.Serializable]
public class RaceData {
  public float CameraSpeed;
  public List<PhaseData> RaceInfo;
  public List<HorseData> PhaseInfo;
  public List<HorseData> SkillInfo;
}
