using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using System.Collections;

/// <summary>
/// Shows queued, localized messages one at a time, plus one-off tutorial tips.
/// </summary>
public class MessageBox : SingletonTemporary<MessageBox> {

    /// <summary>
    /// Устанавливает текст на экран.
    /// </summary>
    /// <value>The text.</value>
    public Text UI;

    /// <summary>
    /// Обработчик UI
    /// </summary>
    public GameObject Handler;
    public GameObject Info;
    public GameObject Warning;
    public GameObject Done;

    /// <summary>
    /// Тип уведомления.
    /// Отделяет сообщения о событиях, предупреждения, сообщения об установках, а также сообщения только для текста
    /// </summary>
    public enum MessageType { TextOnly, Info, Warning, Done }

    /// <summary>
    /// Одно сообщение в расширенном формате
    /// </summary>
    public class Message {
        /// <summary>
        /// Содержимое сообщения
        /// </summary>
        public string MessageText;
        /// <summary>
        /// Значение таймера в секундах
        /// </summary>
        public float MessageTimer;
        /// <summary>
        /// Тип сообщения: текст, инфо, варнинг
        /// </summary>
        public MessageType mtype;

        /// <summary>
        /// The timer is how long the message stays visible, in seconds.
        /// </summary>
        public Message(string text, float timer, MessageType mtype) {
            MessageText = text;
            MessageTimer = timer;
            this.mtype = mtype;
        }

    }

    private bool isMoveTipShowed;
    private bool isAimTipShowed;
    private bool isFireTipShowed;
    private bool isSettingsTipShowed;
    private bool isInteractTipShowed;
    private bool isMedkitTipShowed;
    private bool isGrenadeTipShowed;
    private bool isSilenceTipShowed;
    private bool isFlashlightTipShowed;
    private bool isArrowTipShowed;

    /// <summary>
    /// Очередь сообщений. они будут выводится следующим сообщением, после окончательного скрытия фесырея с предыдущим сообщением
    /// </summary>
    private List<Message> Messages = new List<Message>();

    /// <summary>
    /// When the last queued message is hidden, plus its one second of gap.
    /// </summary>
    private float QueueFreeTime;

    /// <summary>
    /// Функция показа сообщения, пока как приватная
    /// </summary>
    private void Show() {
        //контент - отображаемый текст, на данный момент приоритет у локализованного контента, поэтому с начала всегда будет показываться текст из локализации
       
        //содержимое сообщения
        UI.text = LocalizeMessage(Messages[0].MessageText);

        //иконки
        Info.SetActive(Messages[0].mtype == MessageType.Info);
        // Exactly one icon is shown for Info, Warning and Done; TextOnly hides all three.
        Warning.SetActive(Messages[0].mtype == MessageType.Warning);
        Done.SetActive(Messages[0].mtype == MessageType.Done);

        //включаем, ставим таймер, по которому выключится
        Handler.SetActive(true);
        // Hide removes the head of the queue, so the next Show must not run before this one's
        // Hide.
        Invoke("Hide", Messages[0].MessageTimer);
    }

    /// <summary>
    /// Спрятать сообшение
    /// </summary>
    private void Hide() {
        Handler.SetActive(false);
        // Show always displays element 0, so the queue order must match the order the Invoke calls
        // fire.
        Messages.RemoveAt(0);
    }

    /// <summary>
    /// Показ сообщения
    /// </summary>
    public void ShowMessage(string message, MessageType mtype = MessageType.TextOnly, float timer = 5) {

        //время, необходимое для вывода всех сообщений, стоявших в очереди (до текущего момента). Этим сообщением будет задержана функция Show
        float delay = 0;
        // Each queued message takes its timer plus one second of gap, counted from when it shows,
        // so the queue is free at QueueFreeTime. Example: two 5 s messages queued now delay the new
        // one by 12 s.
        if (Messages.Count > 0) {
            delay = QueueFreeTime - Time.time;
        }
        QueueFreeTime = Time.time + delay + timer + 1;

        //добавляем новое сообщение в очередь
        Messages.Add(new Message(message, timer, mtype));
        //вызываем функцию, которая должна будет отобразить это сообщение. Ожидая выполнения всех сообщений в очереди.
        Invoke("Show", delay);
    }

    /// <summary>
    /// Этот метод разбивает сообщение на слова, ищет локализацию каждого слова по отдельности.
    /// В итоге мы получаем сочетание отрывков на нужном языке. Обычно это окончания соотв. слов,
    /// зачастую названия, числа и т.д.
    /// </summary>
    /// <param name="message">Message.</param>
    string LocalizeMessage(string message) {
        string result = string.Empty;
        // The whole text is tried as one term first; only if that fails is each word translated
        // separately and the untranslated words kept.
        if (!LocalizationManager.TryGetTermTranslation(message, out result))
        {
            string[] words = message.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                // The word path starts with a space, so its result begins with a leading space.
                result += " ";
                string trans;
                result += (LocalizationManager.TryGetTermTranslation(words[i], out trans)) ? trans : words[i];
            }
        }
        // An exclamation mark is always appended, whichever path was taken.
        return result + "!";
    }



    /// <summary>
    /// Функция-подсказки
    /// </summary>
    /// <returns>The start.</returns>
    IEnumerator Start() {
        // One second of delay before the tips are queued; the five tips are then shown in call
        // order, spaced by the queue delay.
        yield return new WaitForSeconds(1);
        GetInstance().ShowMoveTip();
        GetInstance().ShowAimTip();
        GetInstance().ShowFireTip();
        GetInstance().ShowArrowTip();
        GetInstance().ShowSettingsTip();
    }

    bool isTooltipEnabled() {
        return PlayerDataManager.Tutorial;
    }

    public void ShowMoveTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        // Each tip is shown once per instance unless forced; tips are skipped entirely when the
        // tutorial is off.
        if (isMoveTipShowed && !force) return;
        isMoveTipShowed = true;
        ShowMessage("Use left side of screen to move", MessageType.Info, 5);
    }

    public void ShowAimTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isAimTipShowed && !force) return;
        isAimTipShowed = true;
        ShowMessage("Use right side of screen to look around", MessageType.Info, 5);
    }

    public void ShowFireTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isFireTipShowed && !force) return;
        isFireTipShowed = true;
        ShowMessage(PlayerDataManager.AutoFire ? "Aim to zombie - fire is automatic" : "Press fire button to fire", MessageType.Info, 5);
    }

    public void ShowSettingsTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isSettingsTipShowed && !force) return;
        isSettingsTipShowed = true;
        ShowMessage("Press pause to see game settings", MessageType.Info, 5);
    }

    public void ShowInteractTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isInteractTipShowed && !force) return;
        isInteractTipShowed = true;
        ShowMessage("Move close, stay still and press button", MessageType.Info, 5);
    }

    public void ShowMedkitTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isMedkitTipShowed && !force) return;
        isMedkitTipShowed = true;
        ShowMessage("Medkit restore full health", MessageType.Info, 5);
    }

    public void ShowGrenadeTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isGrenadeTipShowed && !force) return;
        isGrenadeTipShowed = true;
        ShowMessage("Grenade can kill hordes of zombies or you", MessageType.Info, 5);
    }

    public void ShowSilenceTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isSilenceTipShowed && !force) return;
        isSilenceTipShowed = true;
        ShowMessage("Weapons sound attract near zombies", MessageType.Info, 5);
    }

    public void ShowFlashlightTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isFlashlightTipShowed && !force) return;
        isFlashlightTipShowed = true;
        ShowMessage("Collect batteries to use flashlight", MessageType.Info, 5);
    }

    public void ShowArrowTip(bool force = false) {
        if (!isTooltipEnabled()) return;
        if (isArrowTipShowed && !force) return;
        isArrowTipShowed = true;
        ShowMessage("Yellow arrow direct to you destination", MessageType.Info, 5);
    }
}
