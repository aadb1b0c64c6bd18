using System;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

public partial class Boss {
    /// <summary>
    /// DataMember marks these fields for reading and writing by a data contract serializer, such as
    /// the imported JSON one.
    /// </summary>
    [DataMember] public double CycleHours;
    [DataMember] public bool Disabled;
    [DataMember] public string Kind;
}
