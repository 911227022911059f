/*
 * Three plain field containers with no behaviour beyond initialisation: a result record (presence
 * flag, minus flag, string list, character index), an identifier-and-flag pair, and a
 * character-set record.
 */
using System.Collections;

namespace SevenZip.CommandLineParser {
  public class SwitchResult {
    public bool ThereIs;
    public bool WithMinus;
    public ArrayList PostStrings = new ArrayList();
    public int PostCharIndex;

    public SwitchResult() {
      ThereIs = false;
    }
  }

  public class CommandForm {
    public string IDString = "";
    public bool PostStringMode = false;
    public CommandForm(string idString, bool postStringMode) {
      IDString = idString;
      PostStringMode = postStringMode;
    }
  }
  class CommandSubCharsSet {
	public string Chars = "";
	public bool EmptyAllowed;
	public CommandSubCharsSet() {}
  };
}
