/// <summary>
/// Whether new speech replaces or follows queued speech.
/// </summary>
public enum TTSQueueMode {
    Flush,
    Add,
}
