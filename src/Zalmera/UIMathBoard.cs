/*
 * Runs the parental-gate addition question. Equation builds a sum of two different numbers from 1
 * to 8 that totals at most 9, picks two distinct wrong answers from 1 to 8, and puts the three
 * values on the answer buttons in shuffled order. A click on the correct button opens the selected
 * item's store link and hides the parental screen. A wrong click shows the try-again text and
 * builds a new question.
 */
namespace Zalmera
{
    using UnityEngine;
    using UnityEngine.UI;

    using Random = UnityEngine.Random;

    public class UIMathBoard : UIPopup
    {
        public Text txtQuestion;
        public UITextButton[] txtBtnAnswers;
        public Text txtTryAgain;

        //--------------------------------------------------------------------------------
        // METHODS :
        //--------------------------------------------------------------------------------
        private void Start()
        {
            for (int i = 0; i < txtBtnAnswers.Length; i++)
            { 
                // Every answer button reports to HandleClick, which ignores buttons whose uniqueID
                // is not tagged as an answer.
                txtBtnAnswers[i].OnClickThis += HandleClick;
            }
        }

        public void Reset()
        {
            Hide();
        }

        public new void Show()
        {
            base.Show();
            Equation();
            // The try-again text is hidden after each new question, so it shows only after a wrong
            // click.
            txtTryAgain.enabled = false;
        }
        //--------------------------------------------------------------------------------
        // EVENT HANDLERS :
        //--------------------------------------------------------------------------------
        private void HandleClick(UIClickable button)
        {
            UITextButton clickedButton = button.GetComponent<UITextButton>();
            if (clickedButton.uniqueID.Contains("answer"))
            {
                if (clickedButton.isCorrect)
                    OpenAppStore();
                else
                {
                    txtTryAgain.enabled = true;
                    Equation();// generate addition again
                }
            }
        }
        //--------------------------------------------------------------------------------
        // PRIVATE METHODS :
        //--------------------------------------------------------------------------------
        private void Equation()
        {
            Randomizer ra = new Randomizer(1, 8);
            int num1 = ra.getRandom();

            int num2 = 10;
            int finalAnswer = 10;
            // num2 and finalAnswer start at 10 so the loop runs at least once. Draws of num2 never
            // repeat, so when num1 is 8 the loop keeps drawing until it reaches 1, giving 8+1 = 9.
            while (finalAnswer > 9)
            {
                num2 = ra.getRandom();
                finalAnswer = num1 + num2;
            }

            int wrongAnswer = 0, wrongAnswer_2 = 0;
            wrongAnswer = wrongAnswer_2 = finalAnswer;
            // A fresh Randomizer lets wrong answers reuse num1 or num2. Unique draws keep the two
            // wrong answers distinct from each other, and a draw equal to the sum is simply
            // followed by another.
            ra = new Randomizer(1, 8);

            while (wrongAnswer == finalAnswer)
            {
                wrongAnswer = ra.getRandom();
            }

            while (wrongAnswer_2 == finalAnswer || wrongAnswer_2 == wrongAnswer)
            {
                wrongAnswer_2 = ra.getRandom();
            }

            int[] SumAns = new int[3] { finalAnswer, wrongAnswer, wrongAnswer_2 };

            ra.reset();
            // Unique draws from 0 to 2 give each of the three answers a different button index, so
            // txtBtnAnswers must hold at least three buttons.
            ra = new Randomizer(0, 2);

            for (int i = 0; i < 3; i++)
            {
                int TxtField = ra.getRandom();

                // Slot 0 of SumAns holds the correct sum, so only its button is marked correct.
                if (i == 0)//correct ans
                {
                    txtBtnAnswers[TxtField].txt.text = SumAns[i].ToString();
                    txtBtnAnswers[TxtField].isCorrect = true;
                }
                else
                {
                    txtBtnAnswers[TxtField].txt.text = SumAns[i].ToString();
                    txtBtnAnswers[TxtField].isCorrect = false;
                }

            }

            txtQuestion.text = num1 + "+" + num2 + " = ?";
        }

        private void OpenAppStore()
        {
            // The store link opens only when an item has been selected, but the parental screen is
            // hidden either way.
            if (UICanvasMainScene.Instance.SelectedItem != null)
                UICanvasMainScene.Instance.SelectedItem.OpenStoreLink();
            UICanvasMainScene.Instance.HideScreen(UIScreen.Type.ParentalControl);
        }
    }
}
