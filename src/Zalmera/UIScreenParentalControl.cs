/*
 * Holds the math board. Showing this screen also shows the board, which builds a fresh question,
 * and the close button hides the screen. The close handler is attached in Start and detached in
 * OnDestroy.
 */
namespace Zalmera
{
    using UnityEngine;

    public class UIScreenParentalControl : UIScreen
    {
        public UIMathBoard mathBoard;
        public UIClickable btnClose;

        //---------------------------------------------------------------
        // PUBLIC METHODS :
        //---------------------------------------------------------------
        public void Reset()
        {
            Hide();
        }

        public new void Show()
        {
            base.Show();
            // Each time the screen is shown, it therefore gets a new question.
            mathBoard.Show();
        }

        //---------------------------------------------------------------
        // EVENT HANDLERS :
        //---------------------------------------------------------------
        private void Start()
        {
            btnClose.OnClick += HandleClick;
        }

        private void OnDestroy()
        {
            btnClose.OnClick -= HandleClick;
        }

        private void HandleClick()
        {
            Hide();
        }
    }
}
