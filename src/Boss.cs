using System;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

/// <summary>
/// Marked for DataContract serialization, so only fields tagged DataMember are written to and read
/// back from a saved entry.
/// </summary>
[DataContract]
public class Boss {
    [DataMember] public string Name;
    [DataMember] public DateTime Spawn;
    [DataMember] public double CycleHours;
    [DataMember] public int Before;
    [DataMember] public bool Notified;
    /// <summary>
    /// Days is kept as a plain integer.
    /// </summary>
    [DataMember] public int Days;
    [DataMember] public int Hour;
    [DataMember] public int Minute;
    [DataMember] public bool Disabled;
    [DataMember] public string Note;
    [DataMember] public int WindowMinutes;
    [DataMember] public string Kind;
}
