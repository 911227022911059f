/*
 * UI Text that shows translated text and can draw inline emoji sprites. Start keeps the authored
 * text in srcText and shows Lng.GetText of it; LateUpdate repeats that whenever Lng.GetCurLang
 * changes during play. With emoji and rich text on, a dirty-vertices callback rewrites [e:N]
 * tokens into quad tags sized from fontSize. OnPopulateMesh then finds those tags and points each
 * tag's vertices at the matching sprite's UVs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.UI {
    [AddComponentMenu("UI/TextMultiLang")]
    public class TextMultiLang : Text {
        public float emojiScale = 1f;
        public bool emoji = false;
        public Emojis emojis;

        /// <summary>
        /// The untranslated text, used as the lookup key on every language change; it is set only
        /// once, so translations never overwrite it.
        /// </summary>
        string srcText;

        string prevLng;

        protected override void OnPopulateMesh(VertexHelper mh) {
            if (font == null) {
                return;
            }

            base.OnPopulateMesh(mh);

            if (supportRichText && emoji) {
                var matchIndex2emoji = new Dictionary<int, Sprite>();
                // Keyed by the character index where each quad tag starts, so it can be matched
                // against vertex positions below.
                var matches = Regex.Matches(text, @"<quad size=\d+ id=(\d+)>");
                foreach (var item in matches.Cast<Match>()) {
                    matchIndex2emoji[item.Index] = emojis.emojis[Convert.ToInt32(item.Groups[1].Value)];
                }
                var vertices = new List<UIVertex>();
                mh.GetUIVertexStream(vertices);
                for (var c = 0; c < vertices.Count; c++) {
                    // Assumes each character of text, tag characters included, yields one quad of
                    // six stream vertices, so c / 6 is the text index used by the tag map.
                    var charIndex = c / 6;
                    if (matchIndex2emoji.TryGetValue(charIndex, out var emoj)) {
                        // The stream splits each quad into triangles (0,1,2) and (2,3,0), so
                        // positions 2 and 3 share a corner, as do 0 and 5; uv0 is cleared and uv1
                        // carries the sprite UV.
                        switch (c % 6) {
                            case 0: {
                                var v = vertices[c];
                                v.uv1 = emoj.uv[0];
                                v.uv0 = Vector2.zero;
                                vertices[c] = v;
                                break;
                            }
                            case 1: {
                                var v = vertices[c];
                                v.uv1 = emoj.uv[1];
                                v.uv0 = Vector2.zero;
                                vertices[c] = v;
                                break;
                            }
                            case 2: {
                                var v = vertices[c];
                                v.uv1 = emoj.uv[3];
                                v.uv0 = Vector2.zero;
                                vertices[c] = v; break;
                            }
                            case 3: {
                                var v = vertices[c];
                                v.uv1 = emoj.uv[3];
                                v.uv0 = Vector2.zero;
                                vertices[c] = v; break;
                            }
                            case 4: {
                                var v = vertices[c];
                                v.uv1 = emoj.uv[2];
                                v.uv0 = Vector2.zero;
                                vertices[c] = v; break;
                            }
                            case 5: {
                                var v = vertices[c];
                                v.uv1 = emoj.uv[0];
                                v.uv0 = Vector2.zero;
                                vertices[c] = v;
                                break;
                            }
                        }
                    }
                }
                // The modified stream replaces the mesh that base.OnPopulateMesh built.
                mh.Clear();
                mh.AddUIVertexTriangleStream(vertices);
            }
        }

        protected override void Awake() {
            RegisterDirtyVerticesCallback(() => {
                if (emoji && supportRichText) {
                    var newText = text;
                    newText = Regex.Replace(newText, @"(\[e:(\d+)\])", m => {
                        var idx = Convert.ToInt32(m.Groups[2].Value);
                        // An id beyond the emojis array leaves the [e:N] token in place as plain
                        // text.
                        if (idx >= emojis.emojis.Length) {
                            return m.Groups[0].Value;
                        } else {
                            var spr = emojis.emojis[idx];
                            // Example: fontSize 30 and emojiScale 1.2 turn [e:3] into <quad
                            // size=36 id=3>.
                            return string.Format("<quad size={0} id={1}>", Mathf.FloorToInt(fontSize * emojiScale), idx);
                        }
                    });
                    // Existing quad tags are resized as well, so a fontSize change is picked up on
                    // the next dirty pass.
                    newText = Regex.Replace(newText, @"<quad size=\d+ id=(\d+)>", m => {
                        return string.Format("<quad size={0} id={1}>", Mathf.FloorToInt(fontSize * emojiScale), m.Groups[1].Value);
                    });
                    // Setting text marks the vertices dirty again and reruns this callback; the
                    // comparison stops that loop once the text is already in its rewritten form.
                    if (newText != text) {
                        text = newText;
                    }
                }
            });

            //字体加载
            if (FuckXiaomi2a.loseWord && font != FuckXiaomi2a.fuckXiaomi2a && (font.name == "Arial")) {
                //替换字体
                font = FuckXiaomi2a.fuckXiaomi2a;
            }
            base.Awake();
        }

        protected override void Start() {
            if (emoji) {
                if (material != null) {
                    // A per-component copy, so setting _EmojiTex does not touch the shared
                    // material; _EmojiTex is bound only to the texture of emojis[0].
                    this.material = new Material(this.material);
                    material.SetTexture("_EmojiTex", emojis.emojis[0].texture);
                }
            }
            if (srcText == null) {
                srcText = text;
            }
            prevLng = Lng.GetCurLang();
            text = Lng.GetText(srcText);
            base.Start();
        }

        void LateUpdate() {
            // This runs only in play mode, and srcText stays the source, so each switch translates
            // from the authored text.
            if (Lng.GetCurLang() != prevLng && Application.isPlaying) {
                prevLng = Lng.GetCurLang();
                text = Lng.GetText(srcText);
            }
        }
    }
}
