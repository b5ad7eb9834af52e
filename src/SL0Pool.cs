/*
 * Draws a weighted random subset of the serialized data entries, never picking the same entry
 * twice. Roll first decides how many entries to draw, either from forceNum or from the _min/_max
 * range. For each draw it sums the adjusted weights of the entries not yet used, then walks those
 * entries cumulatively until the random value falls inside one. The flatness argument, capped at
 * _maxFlatness, reshapes every weight before it counts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SL0Pool<TEnum, TData> where TEnum : struct where TData : SL0PoolData<TEnum>
{
    [JsonProperty]
    private int _min = 1;

    [JsonProperty]
    private int _max = 1;

    [JsonProperty]
    private float _maxFlatness = 1f;

    [JsonProperty]
    public string name { get; private set; }

    [JsonProperty]
    public string descName { get; private set; }
    
    [JsonProperty]
    public List<TData> data { get; private set; }

    public List<TData> Roll(float flatness = 0, int forceNum = -1)
    {
        flatness = Mathf.Min(flatness, _maxFlatness);
        int num = 0;
        
        if (forceNum < 0)
        {
            if (_max <= 0)
            {
                num = data.Count;
            }
            else
            {
                // The int overload of Random.Range excludes its upper bound, hence the +1; with
                // _min 1, _max 3 and two entries this yields 1 or 2.
                num = UnityEngine.Random.Range(Mathf.Min(_min, data.Count), Mathf.Min(_max, data.Count) + 1);
            }
        }
        else
        {
            // A forced count of zero means take every entry.
            num = forceNum == 0 ? data.Count : Mathf.Min(forceNum, data.Count);
        }
        
        List<TData> dataOut = new List<TData>();
        List<int> indeciesUsed = new List<int>();
        
        for (int i = 0; i < num; i++)
        {
            float totalWeight = 0;
            
            for (int k = 0; k < data.Count; k++)
            {
                TData dd = data[k];
                if (indeciesUsed.Contains(k))
                {
                    continue;
                }
                // Positive flatness pulls each weight toward 1, so at 0.5 a weight of 4 counts as
                // 2.5. Negative flatness pulls it toward its square, so at -0.5 it counts as 10.
                // Mathf.Lerp clamps its factor, so values below -1 act like -1.
                if (flatness >= 0)
                {
                    totalWeight += Mathf.Lerp((float) dd.weight, 1, flatness);
                }
                else // -1f to 0f
                {
                    totalWeight += Mathf.Lerp((float) dd.weight, dd.weight * dd.weight, -flatness);
                }
            }

            bool didChoose = false;

            // The float Random.Range can return totalWeight itself, which no strict comparison
            // matches, so the draw repeats. When the remaining weights sum to zero or less, the
            // first unused entry is taken.
            while (!didChoose)
            {
                float randVal = UnityEngine.Random.Range(0f, totalWeight);
                float currWeight = 0f;
                
                for (int j = 0; j < data.Count; j ++)
                {
                    if (indeciesUsed.Contains(j))
                    {
                        continue;
                    }
                    if (flatness >= 0)
                    {
                        currWeight += Mathf.Lerp(data[j].weight, 1, flatness);
                    }
                    else // -1f to 0f
                    {
                        currWeight += Mathf.Lerp(data[j].weight, data[j].weight * data[j].weight, -flatness);
                    }
                    
                    if (randVal < currWeight || totalWeight <= 0f)
                    {
                        dataOut.Add(data[j]);
                        indeciesUsed.Add(j);
                        didChoose = true;
                        break;
                    }
                }
            }
        }
        
        return dataOut;
    }
}
