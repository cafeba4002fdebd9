using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Picks the nearest interactable registered target, shows a button for it and runs an optional
/// hold timer before interacting.
/// </summary>
public class InteractionManager : SingletonTemporary<InteractionManager> {

    /// <summary>
    /// Текущий объект для взаимодействия
    /// </summary>
    public InteractionTarget CurrentTarget;

    /// <summary>
    /// Время в сек, за которое нужно провзаимодействовать
    /// </summary>
    private float TimeToFill;

    /// <summary>
    /// Обработчик нажатия на кнопку
    /// </summary>
    [Header("UI")]
    public Button button;
    public Image Cog;
    public Image Hand;
    public Image Progress;
    public Text Description;

    /// <summary>
    /// Нажали на кнопку, если ждали - взаимодействие не произойдёт
    /// </summary>
    private bool wait;

    /// <summary>
    /// Взаимодействие с текущим объектом
    /// </summary>
    public void Interact() {
        // A second press while the fill timer runs is ignored.
        if (wait) {
            return;
        }
        // Zero or negative fill time interacts at once without the timer.
        if (TimeToFill < Mathf.Epsilon)
            InteractNow();
        else
            StartCoroutine(Waiter());
    }

    /// <summary>
    /// Вернуть все интерактивные объекты в неактивное состояние
    /// </summary>
    public void Drop() {
        // Stops the Waiter so it cannot call InteractNow after the target was dropped.
        StopAllCoroutines();
        ResetTimer();
        if (CurrentTarget != null)
            CurrentTarget.Drop();
    }

    /// <summary>
    /// Подсчёт времени до взаимодействия
    /// </summary>
    /// <returns>The waiter.</returns>
    IEnumerator Waiter() {
        button.interactable = false;
        wait = true;
        float timer = TimeToFill;
        Hand.gameObject.SetActive(false);
        Cog.gameObject.SetActive(true);
        while (timer > 0f) {
            // Fill goes from 0 toward 1 as the remaining time shrinks.
            Progress.fillAmount = 1f - timer / TimeToFill;
            timer -= Time.deltaTime;
            yield return null;
        }
        // UI is restored before interacting so the target's handler sees the button enabled again.
        ResetTimer();
        InteractNow();
        yield break;
    }

    void ResetTimer() {
        Progress.fillAmount = 0f;
        Hand.gameObject.SetActive(true);
        Cog.gameObject.SetActive(false);
        button.interactable = true;
        wait = false;
    }

    void InteractNow() {
        CurrentTarget.Interact(false);
    }

    /// <summary>
    /// Список потенциально доступных для использования объектов
    /// </summary>
    List<iTarget> Targets = new List<iTarget>();

    /// <summary>
    /// ПРоверяет ближайший объект, и делает его интерактивным.
    /// Остальные пока не интерактивные
    /// </summary>
    public void SetTarget(InteractionTarget Target, float time, string text, bool isGood) {
        // Если такой объект уже в списке - выходим
        for (int i = 0; i < Targets.Count; i++)
            if (Targets[i].receiver == Target)
                return;

        // Допиливаем его данные сюда
        Targets.Add(new iTarget(Target, time, text, isGood));
        // Проверяем новый список
        CheckTargets();
    }

    /// <summary>
    /// Очистить список от объекта
    /// </summary>
    /// <param name="Target">Target.</param>
    public void ClearTarget(InteractionTarget Target) {
        // Если есть в списке - убираем
        for (int i = 0; i < Targets.Count; i++)
            if (Targets[i].receiver == Target)
                Targets.Remove(Targets[i]);
        // Проверяем новый список
        CheckTargets();
    }

    /// <summary>
    /// Проверяет список, выводит этот объект
    /// </summary>
    void CheckTargets() {
        // находим ближайший объект
        // выводим интерактив
        float minDist = 9000;
        // Stays -1 when no target is interactable within the 9000 squared-distance limit, which
        // hides the button.
        int index = -1;
        for (int i = 0; i < Targets.Count; i++) {
            // Squared distance avoids a square root; the 9000 limit is therefore about 95 units.
            float sqrDist = Vector3.SqrMagnitude(Camera.main.transform.position - Targets[i].receiver.gameObject.transform.position);
            if ((sqrDist < minDist) && (Targets[i].receiver.Interactable)) {
                index = i;
                minDist = sqrDist;
            }
        }
        if (index >= 0) {
            // A hold on the previous target is dropped before the nearer one takes the button.
            if ((CurrentTarget != Targets[index].receiver) && (wait))
                Drop();
            CurrentTarget = Targets[index].receiver;
            button.gameObject.SetActive(true);
            TimeToFill = Targets[index].timer;
            Description.text = Targets[index].description;
            // The stored description is used as the localization term key.
            Description.GetComponent<I2.Loc.Localize>().SetTerm(Description.text);
            Progress.fillAmount = 0f;
            if (Targets[index].isGood) {
                Hand.color = Color.green;
                Progress.color = Color.green;
            } else {
                Hand.color = Color.red;
                Progress.color = Color.red;
            }
        } else {
            button.gameObject.SetActive(false);
            if (wait)
                Drop();
        }
    }

    /// <summary>
    /// Данные о возможных для взаимодействия оъектах
    /// </summary>
    public class iTarget {
        public InteractionTarget receiver;
        public string description;
        public float timer;
        public bool isGood;

        public iTarget(InteractionTarget Receiver, float Timer, string Description, bool IsGood) {
            receiver = Receiver;
            timer = Timer;
            description = Description;
            isGood = IsGood;
        }
    }

}
