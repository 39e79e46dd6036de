/*
 * Message carrying whether the player state currently allows editing.
 */
namespace Lorronix.Applications.State
{
    public class PlayerStateChangedMessage
    {
        public bool CanEdit { get; }

        public PlayerStateChangedMessage(bool canEdit)
        {
            CanEdit = canEdit;
        }
    }
}
