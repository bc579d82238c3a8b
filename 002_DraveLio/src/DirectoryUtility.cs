using System.IO;

public static class DirectoryUtility
{
    // 폴더 및 그 하위 폴더/파일 모두 삭제
    public static void Delete(string _path)
    {		
        // 폴더가 존재하지 않으면 리턴
        if (false == Directory.Exists(_path)) return;

        // Recursive delete removes every file and subfolder under the path.
        Directory.Delete(_path, true);
    }

    // 폴더 생성
    public static void CreateDirectory(string _path)
    {
        // 폴더 경로 중 가장 마지막 '/' 까지만 떼어냄.
        int sIndex = _path.LastIndexOf('/');
        var s = sIndex >= 0 ? _path.Substring(0, sIndex) : _path;

        // 해당 경로에 폴더가 존재하지 않으면 생성하도록..
        if (false == Directory.Exists(s))
        {
            System.IO.Directory.CreateDirectory(s);
        }
    }
}
