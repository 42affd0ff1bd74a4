/*
 * Pairs a backup progress percentage with a status message; the constructor sets both.
 */
namespace FenmeZa
{
    public struct BackupProgress
    {
        public int Percentage { get; set; }
        public string Message { get; set; }

        public BackupProgress(int percentage, string message)
        {
            Percentage = percentage;
            Message = message;
        }
    }
}
