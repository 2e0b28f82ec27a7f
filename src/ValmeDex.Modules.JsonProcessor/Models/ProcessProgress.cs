/*
 * Immutable value-type snapshot of progress counters plus the current file name.
 */
namespace ValmeDex.Modules.JsonProcessor.Models;

public readonly record struct ProcessProgress(
    int Total,
    int Processed,
    int Skipped,
    int Errors,
    string CurrentFile
);
