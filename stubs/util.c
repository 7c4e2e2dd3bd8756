/*
 * デスクトップの代役 (stand-in): Windows の util.dll (壁紙設定 API のラッパー) の代わり。
 * ここには Windows のデスクトップが無いので, WallpaperChanger が渡したパスと貼り付け方を
 * 標準出力に 1 行で出すだけ。ビルドで libutil.so として ZenleVia.exe の横に置かれ,
 * Mono は DllImport("util.dll") をこれに解決する。
 */
#include <stdio.h>

int Util_SetWallpaper(const char *path, int style)
{
	printf("Util_SetWallpaper path=[%s] style=%d\n", path, style);
	fflush(stdout);
	return 1;
}
