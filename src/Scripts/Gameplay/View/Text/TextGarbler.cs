/*
 * On each enable, replays a text effect on the Text component: the text is typed in as random
 * characters over _attack seconds, held for _sustain seconds, then each character is set to its
 * real value in random order over _decay seconds. The real text is captured on the first run and
 * reused on later runs.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextGarbler : MonoBehaviour {
    [SerializeField] float _attack, _sustain, _decay;
    string final;
    Text text;
    [SerializeField] float _minYPos = -1f;

    void OnEnable() {
        text = GetComponent<Text>();
        StartCoroutine(Garble());
    }

    char RndChar() {
        int min = 32, max = 127;
        var c = (char)Random.Range(min, max);
        while(char.IsWhiteSpace(c))
            c = (char)Random.Range(min, max);
        return c;
    }

    System.Collections.IEnumerator Garble() {
        text.enabled = false;

        yield return TELDANEX.Wait.eof;

        if(string.IsNullOrEmpty(final))
            final = text.text;

        // With _attack 1 and 20 characters, each character takes 0.05 s.
        var timePerChar = _attack / final.Length;

        text.text = string.Empty;
        text.enabled = true;

        // Until this object rises to _minYPos, the text stays empty.
        while(transform.position.y < _minYPos)
            yield return TELDANEX.Wait.eof;

        var waitAtk = new WaitForSeconds(timePerChar);

        for(int i = 0; i < final.Length; i++) {
            var garbled = new StringBuilder(text.text);

            // Every earlier character is re-randomised on each step; whitespace is appended as it
            // is, but is re-randomised like the rest on later steps.
            for(int j = 0; j < i; j++)
                garbled[j] = RndChar();

            if(char.IsWhiteSpace(final[i]))
                garbled.Append(final[i]);
            else
                garbled.Append(RndChar());
            
            text.text = garbled.ToString();

            yield return waitAtk;
        }

        yield return new WaitForSeconds(_sustain);

        timePerChar = _decay / final.Length;

        var waitDcy = new WaitForSeconds(timePerChar);
        var indices = new System.Collections.Generic.List<int>();
        for (var i = 0; i < final.Length; i++)
            indices.Add(i);

        for(int i = 0; i < final.Length; i++) {
            var garbled = new StringBuilder(text.text);
            // Each chosen index is removed, so every position is restored exactly once.
            var index = indices[Random.Range(0, indices.Count)];
            indices.Remove(index);
            garbled[index] = final[index];
            text.text = garbled.ToString();
            yield return waitDcy;
        }
    }
}
