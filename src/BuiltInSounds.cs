/*
 * Synthesizes the built-in alert sounds as 16-bit mono PCM WAV files at 22050 Hz. Create picks a
 * recipe by id, gets raw samples from Tones or Siren, and then wraps them in a 44-byte RIFF
 * header. Name maps an id to its menu label through the parallel Ids and Names arrays.
 */
using System;
using System.IO;

/// <summary>코드로 합성하는 기본 제공 알림음입니다.</summary>
public static class BuiltInSounds
{
    /// <summary>알림음 이름표. "bell"이 기본음입니다.</summary>
    public static readonly string[] Ids = { "bell", "chime", "beep", "siren" };
    /// <summary>메뉴에 보일 이름, Ids와 같은 순서</summary>
    public static readonly string[] Names = { "기본 종소리", "맑은 차임", "짧은 삐삐", "경보 사이렌" };

    const int Rate = 22050;

    /// <summary>알림음 이름</summary>
    public static string Name(string id)
    {
        int index = Array.IndexOf(Ids, id);
        // An unknown id comes back unchanged, while Create throws for it.
        return index < 0 ? id : Names[index];
    }

    /// <summary>SoundPlayer가 읽는 16비트 모노 PCM WAV 파일을 만듦</summary>
    public static byte[] Create(string id)
    {
        short[] samples;
        if (id == "bell") samples = Tones(new[] { 880.0 }, 1.2, 3.0, false, 0);
        else if (id == "chime") samples = Tones(new[] { 1318.5, 1046.5 }, 0.5, 5.0, false, 0);
        else if (id == "beep") samples = Tones(new[] { 1000.0, 1000.0, 1000.0 }, 0.15, 0, true, 0.1);
        else if (id == "siren") samples = Siren(1.6);
        else throw new ArgumentException("알 수 없는 알림음: " + id);
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(stream))
        {
            // The RIFF size is the 36 header bytes after this field plus 2 bytes per sample. For
            // example, bell has 26460 samples, which is 52920 data bytes and a size of 52956.
            w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2); w.Write("WAVE".ToCharArray());
            // fmt 청크: PCM 1, 채널 1, 초당 바이트, 블록 2바이트, 16비트
            w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
            foreach (short sample in samples) w.Write(sample);
            w.Flush();
            return stream.ToArray();
        }
    }

    /// <summary>음을 차례로 이어 붙임. decay가 0이면 감쇠 없이 울리고 square면 사각파입니다.</summary>
    static short[] Tones(double[] pitches, double seconds, double decay, bool square, double gap)
    {
        // Each tone is followed by pause samples that stay zero, which is silence. For beep, 3307
        // tone samples plus 2205 silent ones, times 3, gives 16536 samples.
        int length = (int)(Rate * seconds), pause = (int)(Rate * gap);
        short[] samples = new short[pitches.Length * (length + pause)];
        for (int n = 0; n < pitches.Length; n++)
            for (int i = 0; i < length; i++)
            {
                double t = (double)i / Rate, wave = Math.Sin(2 * Math.PI * pitches[n] * t);
                if (square) wave = Math.Sign(wave) * 0.5;
                // 종소리처럼 배음을 섞고, 시작과 끝은 짧게 흐리게 해 딸깍 소리를 막습니다.
                else wave = 0.7 * wave + 0.3 * Math.Sin(4 * Math.PI * pitches[n] * t);
                // The decay factor is multiplied by a linear ramp over the first and last 200
                // samples. When decay is 0, Exp returns 1, so the tone does not fade.
                double envelope = Math.Exp(-decay * t) * Math.Min(1, Math.Min(i, length - i) / 200.0);
                // The peak stays inside the short range. The mixed sine peaks near 20000, and the
                // square wave reaches 10000.
                samples[n * (length + pause) + i] = (short)(wave * envelope * 20000);
            }
        return samples;
    }

    /// <summary>600~1200Hz를 오르내리는 사이렌</summary>
    static short[] Siren(double seconds)
    {
        short[] samples = new short[(int)(Rate * seconds)];
        double phase = 0;
        for (int i = 0; i < samples.Length; i++)
        {
            double t = (double)i / Rate, pitch = 900 + 300 * Math.Sin(2 * Math.PI * 1.25 * t);
            // The phase is accumulated so the swept pitch stays continuous. The pitch swings twice
            // over 1.6 seconds.
            phase += 2 * Math.PI * pitch / Rate;
            samples[i] = (short)(Math.Sin(phase) * 16000 * Math.Min(1, Math.Min(i, samples.Length - i) / 200.0));
        }
        return samples;
    }
}
