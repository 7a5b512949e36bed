using UnityEngine;

[System.Serializable] // Чтобы работало в Инспекторе
public class DialogueLine
{
    [Tooltip("Имя говорящего (опционально)")]
    public string speakerName = "";
    
    [TextArea(2, 5)] // Длинные ящики для текста
    public string text = "Текст диалога";
    
    [Tooltip("Пауза после прочтения фразы")]
    public float waitTimeAfter = 1.5f;
}
