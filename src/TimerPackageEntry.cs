/*
 * Either runs a headless self-test or starts the timer application. The self-test checks embedded
 * resources, schedule computation and built-in sounds, returning 0 on success and 2–5 for each
 * failed check, or 6 on any exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
public static class TimerPackageEntry {
    [STAThread] public static int Main(string[] args) {
        // The self-test runs only when this flag is the sole argument; any other arguments start
        // the application normally.
        if (args.Length==1&&args[0]=="--self-test") { try {
            using(Stream s=typeof(BossTimer).Assembly.GetManifestResourceStream("BossTimer.Presets")) { var bosses=(List<Boss>)new DataContractJsonSerializer(typeof(List<Boss>)).ReadObject(s); if(bosses.Count!=93) return 2; }
            using(Stream s=typeof(BossTimer).Assembly.GetManifestResourceStream("BossTimer.Banner")) using(var img=Image.FromStream(s)) { if(img.Width<500) return 3; }
            // The check fails unless a 10:00 input maps to 11:00 on the same date.
            var test=new DateTime(2026,11,3,10,0,0); if(Schedule.Next(127,11,0,test) != test.Date.AddHours(11)) return 4;
            // Each built-in sound must produce at least 44 bytes.
            foreach(var id in BuiltInSounds.Ids) if(BuiltInSounds.Create(id).Length<44) return 5;
            return 0; } catch { return 6; } }
        // A normal run reports exit code 0 once BossTimer.Main returns.
        BossTimer.Main(); return 0;
    }
}
