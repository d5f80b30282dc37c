/// <summary>
/// Maps a number and letter to a span of ten chunks. 'E' counts up from number × 10, and any other
/// letter counts down; 3W gives -30 to -40.
/// </summary>
public class Section  {

    public string sectionNum;
    public int minChunk, maxChunk;
    private static int numSectionChunks = 10;

    public Section (int sectionInt, char letter) {
		sectionNum = sectionInt + "" + letter;
		int sign = (letter == 'E' ? 1 : -1);
		minChunk = sign * (sectionInt * numSectionChunks);
		maxChunk = minChunk + (numSectionChunks * sign);
    }

}
