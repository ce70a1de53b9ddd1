"""题库：结构（科目、章节）、七种题型的试题增删改查、统计、校对与图片。"""
import html
import os
import re

import pytest

from conftest import post_form

TEST_URL = 'Admin_TK_Test_Manage.aspx?TKID=1&Srcid=1&Sbjid=1&Cptid=1000&Name=YXJC'


def button(page, caption):
    """页面中显示为 caption 的提交按钮的 name（GridView 行内按钮没有固定的 ID）。"""
    for m in re.finditer(r'<input\b[^>]*>', page.text):
        tag = m.group(0)
        if 'value="%s"' % caption in tag and re.search(r'type="submit"', tag):
            return re.search(r'name="([^"]*)"', tag).group(1)
    raise AssertionError('no button ' + caption)


def row_button(page, text, caption):
    """GridView 中含 text 的那一行里显示为 caption 的按钮的 name。"""
    for row in re.findall(r'<tr[^>]*>(.*?)</tr>', page.text, re.S):
        if text in row and 'value="%s"' % caption in row:
            return re.search(r'name="([^"]*)"[^>]*value="%s"|value="%s"[^>]*name="([^"]*)"' % (caption, caption), row).group(1)
    raise AssertionError('no row %s with %s' % (text, caption))


def click(s, url, page, name, values=None):
    return post_form(s, url, values or {}, name, page=page)


@pytest.fixture(scope='module')
def admin(site):
    s, r = site.login()
    assert r.status_code == 200
    return s


def test_subject_and_chapter_added_and_listed(site, admin):
    url = site.url('Admin_TK_Subject_Manage.aspx?TKID=1&Name=YXJC')
    p = admin.get(url)
    assert '默认科目' in p.text
    p = click(admin, url, p, 'btnAdd')
    p = click(admin, url, p, 'btnOK', {'tbxSubject': '外科学', 'tbxSort': '2'})
    assert '外科学' in p.text
    sbjid = site.db('TKdb/YXJC.dll').execute("SELECT Sbjid FROM Subject WHERE Subject='外科学'").fetchone()[0]
    assert sbjid >= 1000
    assert site.db('UserTestdb/UserTestdb.db').execute(
        "SELECT COUNT(*) FROM Subject WHERE TKID=1 AND OldSbjid=?", (sbjid,)).fetchone()[0] == 1
    # 同名科目被拒绝
    p = click(admin, url, p, 'btnAdd')
    p = click(admin, url, p, 'btnOK', {'tbxSubject': '外科学', 'tbxSort': '3'})
    assert '本科目名已存在' in p.text

    url = site.url('Admin_TK_Chapter_Manage.aspx?TKID=1&Sbjid=%d&Name=YXJC' % sbjid)
    p = admin.get(url)
    p = click(admin, url, p, 'btnAdd')
    p = click(admin, url, p, 'btnOK', {'ddlSource': '1', 'tbxChapter': '普外第一章', 'tbxSort': '1'})
    assert '普外第一章' in p.text and '默认来源' in p.text
    cptid, srcid = site.db('TKdb/YXJC.dll').execute(
        "SELECT Cptid, Srcid FROM Chapter WHERE Chapter='普外第一章' AND Sbjid=?", (sbjid,)).fetchone()
    assert srcid == 1
    # 左侧菜单按章节打开试题管理
    left = admin.get(site.url('Admin_TK_Left.aspx?GoUrl=Admin_TK_Test_Manage.aspx'))
    assert 'Admin_TK_Test_Manage.aspx?TKID=1&amp;Srcid=1&amp;Sbjid=%d&amp;Cptid=%d' % (sbjid, cptid) in left.text \
        or 'Admin_TK_Test_Manage.aspx?TKID=1&Srcid=1&Sbjid=%d&Cptid=%d' % (sbjid, cptid) in left.text
    frame = admin.get(site.url('Admin_TK_Index.aspx?GoUrl=Admin_TK_Chapter_Manage.aspx'))
    assert '章节管理' in frame.text and 'Admin_TK_Left.aspx?GoUrl=Admin_TK_Chapter_Manage.aspx' in frame.text


def add_simple(site, s, kind, values):
    url = site.url(TEST_URL)
    p = s.get(url)
    p = click(s, url, p, 'btnAdd_' + kind)
    return click(s, url, p, 'btnOK_' + kind, values)


QUESTIONS = {
    'ATEST': {'tbxTitle_ATEST': '单选甲题干', 'tbxA_ATEST': '一', 'tbxB_ATEST': '二', 'tbxC_ATEST': '三',
              'tbxD_ATEST': '四', 'ddlAnswer_ATEST': 'B', 'tbxExplain_ATEST': '单选解析'},
    'XTEST': {'tbxTitle_XTEST': '多选乙题干', 'tbxA_XTEST': '一', 'tbxB_XTEST': '二', 'tbxC_XTEST': '三',
              'tbxAnswer_XTEST': 'AC', 'tbxExplain_XTEST': '多选解析'},
    'JDTEST': {'tbxTitle_JDTEST': '简答丙题干', 'tbxAnswer_JDTEST': '简答答案'},
    'TKTEST': {'tbxTitle_TKTEST': '填空丁题干', 'tbxAnswer_TKTEST': '填空答案'},
    'PDTEST': {'tbxTitle_PDTEST': '判断戊题干', 'ddlAnswer_PDTEST': 'B'},
}


def search(site, s, kind, word):
    return s.get(site.url('Admin_TK_Test_Manage.aspx?Search=on&ClassID=1&TKID=1&Sbjid=1&Cptid=1000&Type=%s&sWord=%s'
                          % (kind, word)))


def test_questions_of_each_type_added_and_found(site, admin):
    for kind, values in QUESTIONS.items():
        p = add_simple(site, admin, kind, values)
        assert values['tbxTitle_' + kind] in p.text, kind
    url = site.url(TEST_URL)
    # B型题：共用备选项，再加小题，然后完成
    p = admin.get(url)
    p = click(admin, url, p, 'btnAdd_BTEST')
    p = click(admin, url, p, 'btnOK_BTEST', {'tbxMainTitle_BTEST': 'B组', 'tbxA_BTEST': '心', 'tbxB_BTEST': '肝',
                                              'tbxC_BTEST': '脾', 'tbxD_BTEST': '肺'})
    p = click(admin, url, p, 'LinkBtnAddBTestItem')
    p = click(admin, url, p, 'btnBTestItem_BTEST', {'tbxBTitle_BTEST': '己小题造血', 'ddlAnswer_BTEST': 'C'})
    assert '己小题造血' in p.text
    p = click(admin, url, p, 'btnOK_BTEST_a')
    assert 'B型题' in p.text
    # A3型题：总题干，再加小题，然后完成
    p = click(admin, url, p, 'btnAdd_A3TEST')
    p = click(admin, url, p, 'btnOK_A3TEST', {'tbxMainTitle_A3TEST': '庚病例总题干', 'tbxExplain_A3TEST': '病例解析'})
    p = click(admin, url, p, 'LinkBtnAddA3TestItem')
    p = click(admin, url, p, 'btnOK_A3TestItem', {'tbxA3Title_A3TEST': '庚小题', 'tbxA_A3TEST': '甲', 'tbxB_A3TEST': '乙',
                                                   'tbxC_A3TEST': '丙', 'ddlAnswer_A3TEST': 'A'})
    assert '庚小题' in p.text
    p = click(admin, url, p, 'btnOK_A3TEST_a')
    assert '庚病例总题干' in p.text

    bank = site.db('TKdb/YXJC.dll')
    assert dict(bank.execute("SELECT TableName, COUNT(*) FROM AllTest GROUP BY TableName").fetchall()) == \
        {'ATEST': 1, 'XTEST': 1, 'JDTEST': 1, 'TKTEST': 1, 'PDTEST': 1, 'BTEST': 1, 'A3TEST': 1}
    assert bank.execute("SELECT TestCount FROM Chapter WHERE Cptid=1000").fetchone()[0] == 7
    assert bank.execute("SELECT Answer FROM ATest").fetchone()[0] == 'B'
    assert bank.execute("SELECT Answer FROM PDTest").fetchone()[0] == 'B'
    assert bank.execute("SELECT BTitle, Answer FROM BTestItem").fetchall() == [('己小题造血', 'C')]
    assert bank.execute("SELECT E.Explain FROM AllTest A JOIN Explain E ON A.EplID=E.Eplid WHERE A.TableName='A3TEST'"
                        ).fetchone()[0] == '病例解析'
    # 用户库镜像：每题一条 AllTest，指回题库的 AllTestid
    user = site.db('UserTestdb/UserTestdb.db')
    assert sorted(r[0] for r in user.execute("SELECT OldAllTestid FROM AllTest WHERE TKID=1")) == \
        sorted(r[0] for r in bank.execute("SELECT AllTestid FROM AllTest"))
    assert user.execute("SELECT COUNT(*) FROM A3TestItem WHERE MainTitle='庚小题' AND OldA3TestItemID>0").fetchone()[0] == 1

    for kind, word in [('ATEST', '单选甲'), ('XTEST', '多选乙'), ('JDTEST', '简答丙'), ('TKTEST', '填空丁'),
                       ('PDTEST', '判断戊'), ('BTEST', '己小题'), ('A3TEST', '庚小题')]:
        r = search(site, admin, kind, word)
        assert r.status_code == 200 and '没有搜索到试题' not in r.text, kind
        assert 'AllTestid=' in r.text and 'StyleType=%s' % kind in r.text, kind
    assert '没有搜索到试题' in search(site, admin, 'ATEST', '不存在的词').text


def test_question_edited_keeps_explanation_and_one_deleted(site, admin):
    url = site.url(TEST_URL)
    p = admin.get(url)
    p = click(admin, url, p, row_button(p, '多选乙题干', '修改'))
    # 修改多选题时其解析载入多选题的解析框
    assert re.search(r'<textarea[^>]*name="tbxExplain_XTEST"[^>]*>\s*多选解析</textarea>', p.text)
    p = click(admin, url, p, 'btnOK_XTEST', {'tbxTitle_XTEST': '多选乙题干改', 'tbxAnswer_XTEST': 'ABC'})
    assert '多选乙题干改' in p.text
    bank = site.db('TKdb/YXJC.dll')
    assert bank.execute("SELECT Maintitle, Answer FROM XTest").fetchone() == ('多选乙题干改', 'ABC')
    assert bank.execute("SELECT E.Explain FROM AllTest A JOIN Explain E ON A.EplID=E.Eplid WHERE A.TableName='XTEST'"
                        ).fetchone()[0] == '多选解析'
    assert site.db('UserTestdb/UserTestdb.db').execute("SELECT Maintitle FROM XTest").fetchone()[0] == '多选乙题干改'

    p = admin.get(url)
    p = click(admin, url, p, row_button(p, '判断戊题干', '删除'))
    assert '判断戊题干' not in p.text
    assert bank.execute("SELECT COUNT(*) FROM AllTest WHERE TableName='PDTEST'").fetchone()[0] == 0
    assert bank.execute("SELECT COUNT(*) FROM PDTest").fetchone()[0] == 0
    assert bank.execute("SELECT TestCount FROM Chapter WHERE Cptid=1000").fetchone()[0] == 6
    user = site.db('UserTestdb/UserTestdb.db')
    assert user.execute("SELECT COUNT(*) FROM AllTest WHERE TableName='PDTEST'").fetchone()[0] == 0
    assert user.execute("SELECT COUNT(*) FROM PDTest").fetchone()[0] == 0


def test_counts_pages_show_new_counts(site, admin):
    url = site.url('Admin_ShowTKStyleTestCount.aspx')
    p = click(admin, url, admin.get(url), 'btnOK')
    # 5 道单题 + B 型 1 小题 + A3 型 1 小题（判断题已删除）
    assert '所有题库的试题总量为：6题' in p.text
    assert '默认科目 (6题)' in p.text and 'B1型题 (1题)' in p.text
    url = site.url('Admin_ShowTKTestCount.aspx')
    p = click(admin, url, admin.get(url), 'btnOK')
    assert '所有题库的试题总量为：6题' in p.text and '医学基础题库' in p.text


GIF = b'GIF89a\x01\x00\x01\x00\x80\x00\x00\x00\x00\x00\xff\xff\xff!\xf9\x04\x01\x00\x00\x00\x00,' \
      b'\x00\x00\x00\x00\x01\x00\x01\x00\x00\x02\x02D\x01\x00;'


def seed_image_question(site):
    """直接在题库文件中放一道带图片的单选题和它的 Images 行（其他部分的导入不在本题库页面内）。"""
    con = site.db('TKdb/YXJC.dll')
    con.execute("INSERT INTO ATest (ATestid, Maintitle, A, B, C, Answer, ItemNum) "
                "VALUES (900, '看图题[pic1.gif]', '甲', '乙', '丙', 'A', 3)")
    con.execute("INSERT INTO AllTest (AllTestid, TableName, TableID, StyleID, Cptid, Imgid, Sbjid, SrcID) "
                "VALUES (900, 'ATEST', 900, 1, 1000, 7, 1, 1)")
    con.execute("INSERT INTO Images (Imgid, TableName, TableID, ImgFN, Picwgoal, Pichgoal, ImgData) "
                "VALUES (7, 'ATEST', 900, 'pic1.gif', 1, 1, ?)", (GIF,))
    con.commit()


def test_check_test_main_and_image_export(site, admin):
    seed_image_question(site)
    # 校对页：某题型中含图片的试题，图片指向 ImgDir_<AppEName>/；不含图片的不列出
    r = admin.get(site.url('CheckTest_Main.aspx?TestStyle=ATest&TKID=1'))
    assert r.status_code == 200
    assert '看图题' in r.text and "ImgDir_YXJC/pic1.gif" in r.text
    assert '单选甲题干' not in r.text
    # 批阅试题等按钮只运行页面的脚本，不回发表单
    assert '批阅试题' in r.text and '<form' in r.text and 'onsubmit="return false;"' in r.text
    assert 'CheckTest_Main.aspx?TestStyle=ATest&amp;TKID=1' in admin.get(site.url('CheckTest_Left.aspx')).text
    # 单题预览同样从 ImgDir_YXJC/ 取图
    r = admin.get(site.url('Admin_ShowOneTest.aspx?AllTestid=900&StyleType=ATEST&TKID=1&dbName=fromdb'))
    assert 'src="ImgDir_YXJC/pic1.gif"' in r.text and '答案：A' in r.text

    url = site.url('Admin_ExportImg.aspx')
    p = click(admin, url, admin.get(url), 'btnUnZip')
    assert '解压完毕' in p.text
    path = os.path.join(site.path, 'ImgDir_YXJC', 'pic1.gif')
    assert open(path, 'rb').read() == GIF
    assert admin.get(site.url('ImgDir_YXJC/pic1.gif')).content == GIF
    p = click(admin, url, p, 'btnPrg')
    assert '医学基础题库：导出图片 1 张' in p.text


@pytest.mark.parametrize('page, values, row', [
    ('Source', {'tbxSource': '人卫教材', 'tbxSort': '2'}, '默认来源'),
    ('Subject', {'tbxSubject': '内科学', 'tbxSort': '3'}, '默认科目'),
    ('Style', {'tbxStyle': '论述题', 'ddlType': 'JDTEST', 'tbxExplain': '', 'tbxScore': '10', 'tbxSort': '8'}, '简答题'),
])
def test_two_admins_add_and_edit_at_once(site, admin, page, values, row):
    # 一位管理员点“添加”，另一位同时点某行的“修改”；前者点“确定”仍是添加
    url = site.url('Admin_TK_%s_Manage.aspx?TKID=1&Name=YXJC' % page)
    other, _ = site.login()
    p = click(admin, url, admin.get(url), 'btnAdd')
    q = other.get(url)
    click(other, url, q, row_button(q, row, '修改'))
    p = click(admin, url, p, 'btnOK', values)
    assert p.status_code == 200
    name = list(values.values())[0]
    assert site.db('TKdb/YXJC.dll').execute(
        "SELECT COUNT(*) FROM %s WHERE %s=?" % (page, page), (name,)).fetchone()[0] == 1


def test_style_edited_keeps_empty_explanation(site, admin):
    url = site.url('Admin_TK_Style_Manage.aspx?TKID=1&Name=YXJC')
    p = admin.get(url)
    p = click(admin, url, p, row_button(p, '填空题', '修改'))
    click(admin, url, p, 'btnOK', {'tbxScore': '2'})
    assert site.db('TKdb/YXJC.dll').execute("SELECT Explain, Score FROM Style WHERE StyleID=6").fetchone() == ('', 2)


def test_a3_subquestion_edited_keeps_its_text(site, admin):
    url = site.url(TEST_URL)
    p = admin.get(url)
    p = click(admin, url, p, 'btnAdd_A3TEST')
    p = click(admin, url, p, 'btnOK_A3TEST', {'tbxMainTitle_A3TEST': '发热病例'})
    p = click(admin, url, p, 'LinkBtnAddA3TestItem')
    p = click(admin, url, p, 'btnOK_A3TestItem', {'tbxA3Title_A3TEST': '体温39°C & 寒战', 'tbxA_A3TEST': '<38°C', 'tbxB_A3TEST': '乙',
                                                   'tbxC_A3TEST': '丙', 'tbxD_A3TEST': '>40°C', 'ddlAnswer_A3TEST': 'A'})
    p = click(admin, url, p, row_button(p, '寒战', '修改'))
    click(admin, url, p, 'btnOK_A3TestItem', {'ddlAnswer_A3TEST': 'D'})
    assert site.db('TKdb/YXJC.dll').execute("SELECT MainTitle, A, D, Answer FROM A3TestItem WHERE A3TestID="
                                            "(SELECT A3TestID FROM A3Test WHERE FrontTitle='发热病例')").fetchone() == \
        ('体温39°C & 寒战', '<38°C', '>40°C', 'D')


def test_choice_question_found_by_option_f(site, admin):
    add_simple(site, admin, 'ATEST', {'tbxTitle_ATEST': '六项单选', 'tbxA_ATEST': '一', 'tbxB_ATEST': '二', 'tbxC_ATEST': '三',
                                      'tbxD_ATEST': '四', 'tbxE_ATEST': '五', 'tbxF_ATEST': '末项独有', 'ddlAnswer_ATEST': 'F'})
    r = search(site, admin, 'ATEST', '末项独有')
    assert '没有搜索到试题' not in r.text and '六项单选' in r.text
