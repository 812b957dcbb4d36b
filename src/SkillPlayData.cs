/*
 * Stores when a timed effect ends, both as a UTC time and as a NativeUtils.systemClockTime
 * reading, and measures elapsed time from that end point.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using UnityEngine;

[DataContract]
public class SkillPlayData {
  [DataMember(Name = "Data1")]
  public long lastPlayTime;
  [DataMember(Name = "Data2")]
  public long lastPlaySystemTime;

  public void SetNow(float effectiveTime) {
    lastPlayTime = DateTime.UtcNow.AddSeconds(effectiveTime).ToBinary();
    lastPlaySystemTime = NativeUtils.systemClockTime() + Mathf.RoundToInt(effectiveTime);
  }

  public void Reset() {
    lastPlayTime = DateTime.MinValue.ToBinary();
    lastPlaySystemTime = 0;
  }

  /// <summary>
  /// Uses the system clock once it has passed the stored point, otherwise the UTC difference, which
  /// is negative while the effect runs, e.g. 10 s after SetNow(60) gives -50.
  /// </summary>
  public float GetElapsedTime() {
    var systemCurrentTime = NativeUtils.systemClockTime();
    if (lastPlaySystemTime < systemCurrentTime) {
      return (systemCurrentTime - lastPlaySystemTime);
    }
    return (float)(DateTime.UtcNow - DateTime.FromBinary(lastPlayTime)).TotalSeconds;
  }
}
