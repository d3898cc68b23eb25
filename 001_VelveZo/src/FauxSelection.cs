/*
 * Shows a choice prompt that is not part of a real conversation. InitiateChoice builds the prompt
 * over this object's head bone, or over the object itself, using localized text. ChooseChoice
 * later picks an option from script and ends the prompt. The instance is kept in _currentSelection
 * between the two calls.
 */
using UnityEngine;
using Oxenfree;


public class FauxSelection : MonoBehaviour
{
    public TalkSelection selectionPrefab;
    public string leftChoice = "";
    public string rightChoice = "";
    public string topChoice = "";

    public string leftChoiceID = "";
    public string rightChoiceID = "";
    public string topChoiceID = "";
    
    public bool followRotation;

    private TalkSelection _currentSelection;


    public void InitiateChoice()
    {
        var left = LocalizationReference.GetMain("Choices").GetEntry(leftChoiceID);
        var right = LocalizationReference.GetMain("Choices").GetEntry(rightChoiceID);
        var top = LocalizationReference.GetMain("Choices").GetEntry(topChoiceID);
        
        // Set on the prefab before instantiating, so the new instance carries the flag.
        selectionPrefab.isFauxSelection = true;

        // Reused across calls; Unity's null check also treats a destroyed instance as null, so a
        // new one is created then.
        if (_currentSelection == null)
            _currentSelection = Instantiate(selectionPrefab);

        if (GetComponent<Animator>() != null)
        {
            _currentSelection.transform.position = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head).position;
            _currentSelection.pivotPoint = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
        }
        else
        {
            _currentSelection.transform.position = transform.position;
            _currentSelection.pivotPoint = transform;
        }
        
        if (followRotation)
        {
            // Faces world forward with its up axis rolled to match this object's up.
            _currentSelection.transform.rotation = Quaternion.LookRotation(Vector3.forward,
                transform.up);
        }

        // For each slot, the inspector string is used when the entry is missing or lacks the
        // current text language.
        _currentSelection.InitiateChoice(left == null || !left.HasLanguage(Dialog.textLanguage) ? leftChoice : left[Dialog.textLanguage],
            right == null || !right.HasLanguage(Dialog.textLanguage) ? rightChoice : right[Dialog.textLanguage],
            top == null ||  !top.HasLanguage(Dialog.textLanguage) ? topChoice : top[Dialog.textLanguage], 7f);
    }

    /// <summary>
    /// 1 left, 2 right, 3 top, 4 else; any other number selects nothing, but the prompt is still
    /// ended.
    /// </summary>
    public void ChooseChoice(int num)
    {
        if (_currentSelection != null)
        {
            switch (num)
            {
                case 1:
                    _currentSelection.SelectLeft();
                    break;
                case 2:
                    _currentSelection.SelectRight();
                    break;
                case 3:
                    _currentSelection.SelectTop();
                    break;
                case 4:
                    _currentSelection.SelectElse();
                    break;
            }

            _currentSelection.End();
        }
    }
}
