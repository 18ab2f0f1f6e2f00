/*
 * Changes one field of the camera's generator by reflection while a button is held: BeginPress
 * sets a flag, Update then calls Pressed every frame, and EndPress, or PointerExit with the left
 * button down, clears the flag and calls Exit. Pressed steps a float, an int or one Vector2
 * component, then refreshes the interface values and the generator image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System;
using TMPro;

public class AddSubButton : MonoBehaviour
{
    public float speed = 1f;
    /// <summary>
    /// Static, so the hint appears once for all AddSubButton instances together, not once per
    /// button.
    /// </summary>
    public static bool messageShown = false;

    public string fieldName;
    public string fieldInFieldName;

    /// <summary>
    /// Seconds gathered since the int field last changed; it is not reset on release, so it carries
    /// over between presses.
    /// </summary>
    private float lastIntChangeTime;
    private bool pressed = false;

    private FieldInfo myField;
    private generator generator;
    private interfaceManager iManager;

    [SerializeField] private GameObject messagePrefab;

    private void Start()
    {
        generator = Camera.main.gameObject.GetComponent<generator>();
        iManager = Camera.main.gameObject.GetComponent<interfaceManager>();
    }

    private void Update()
    {
        if(pressed) { Pressed(); }
    }

    public void Pressed()
    {
        myField = typeof(generator).GetField(fieldName);
        object fieldData = myField.GetValue(generator);
        float fieldSpeedModifier = 1;
        // Shift triples the rate and Control cuts it to a fifth; Shift wins if both are held.
        if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)) { fieldSpeedModifier = 3; }
        else if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) { fieldSpeedModifier = .2f; }

        if (fieldData.GetType() == typeof(Vector2))
        {
            // The Vector2 arrives boxed, so the component is written into the box and the box is
            // then stored back into the generator; without the second SetValue the field would not
            // change.
            FieldInfo component = typeof(Vector2).GetField(fieldInFieldName);
            object data = component.GetValue(fieldData);
            component.SetValue(fieldData, (float)data + speed * fieldSpeedModifier * Time.deltaTime);
            myField.SetValue(generator, fieldData);
        }
        else if(fieldData.GetType() == typeof(float))
        {
            // Frame-rate independent: with speed 1 and Control held, the value rises by 0.2 per
            // second.
            myField.SetValue(generator, Convert.ToSingle(fieldData) + speed * fieldSpeedModifier * Time.deltaTime);
        }
        else if(fieldData.GetType() == typeof(int))
        {
            // Ints move one unit per interval of 1/(|speed|*modifier) seconds; speed -2 with no
            // keys held gives one step down every 0.5 s.
            if(lastIntChangeTime > 1/(Mathf.Abs(speed)*fieldSpeedModifier))
            {
                myField.SetValue(generator, Convert.ToInt32(fieldData) + (speed > 0 ? 1 : -1));
                lastIntChangeTime = 0;
            }
            lastIntChangeTime += Time.deltaTime;
        }
        else
        {
            Debug.LogError(string.Format("Le type {0} n'est pas pris en charge!", fieldData.GetType()));
        }

        iManager.ShowValues();
        generator.instantiateImageOnCamera(true);

        if (!messageShown)
        {
            // The message fades in, stays for 7 seconds, then fades out and is deactivated.
            StartCoroutine(hideMessage(Instantiate(messagePrefab, transform.gameObject.transform)));
            messageShown = true;
        }
    }

    public void Exit()
    {
        iManager.ShowValues();
        generator.deleteAllTextures();
        generator.instantiateImageOnCamera(false);
    }

    public void BeginPress()
    {
        pressed = true;
    }

    public void EndPress()
    {
        Exit();
        pressed = false;
    }

    public void PointerExit()
    {
        if (Input.GetMouseButton(0)) // = si la souris bouge en tenant le click
        {
            Exit();
            pressed = false;
        }
    } // Enleve l'image s'il quitte le bouton en cliquant

    private IEnumerator hideMessage(GameObject message)
    {
        LeanTween.alphaCanvas(message.GetComponent<CanvasGroup>(), 1, 0.3f);
        yield return new WaitForSeconds(7);
        LeanTween.alphaCanvas(message.GetComponent<CanvasGroup>(), 0, 0.3f).setOnComplete(() => message.SetActive(false));
    }
}
