// Stand-in for Unity's engine: textures, sprites, camera, animator, yield instructions, WWW and WWWForm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Keeps only the size and holds no pixel data, unlike Unity's Texture2D.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public static int StringToHash(string name)
        {
            int h = 0;
            foreach (char c in name)
                h = h * 31 + c;
            return h;
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public bool GetBool(int id)
        {
            bool b;
            bools.TryGetValue(id, out b);
            return b;
        }

        public bool IsInTransition(int layerIndex)
        {
            // Always false here, while Unity reports true during a transition.
            return false;
        }

        // No state graph: the state is "Open" while a bool parameter is set, else "Closed".
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = bools.ContainsValue(true) ? "Open" : "Closed" };
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name)
        {
            return name == state;
        }
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object wait;
        internal double until;
        internal bool done;
        internal int stepped;
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    // The request runs to its end inside the constructor, so isDone is true at once.
    public class WWW
    {
        static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string text = "", error;
        public bool isDone;

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage r = form == null ? http.GetAsync(url).Result : http.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = r.Content.ReadAsStringAsync().Result;
                if (!r.IsSuccessStatusCode)
                    error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
            isDone = true;
        }
    }
}
