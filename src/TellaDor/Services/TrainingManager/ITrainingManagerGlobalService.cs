/*
 * Lets the training state kept across an exercise be reset.
 */
namespace TellaDor.Services.TrainingManager
{
    public interface ITrainingManagerGlobalService
    {
        void Clear();
    }
}
