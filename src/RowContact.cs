/*
 * Fills one contact row's name, phone and animal labels and shows one of the two species icons:
 * chien when isDog is true, chat otherwise.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RowContact : MonoBehaviour
{
    public TMP_Text nomTextObject;
    public TMP_Text telTextObject;
    public TMP_Text animalTextObject;
    public GameObject chien;
    public GameObject chat;

    public void FeedContact(string name, string phone, string animal, bool isDog)
    {
        nomTextObject.text = name;
        telTextObject.text = phone;
        animalTextObject.text = animal;
        chien.SetActive(isDog);
        chat.SetActive(!isDog);
    }
    public void Select()
    {
    }
}
