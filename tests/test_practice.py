"""章节练习（index1 树、TK → Menu → 来源 → 科目 → 章节、Train_Test → Test_Deal）、
模拟考场（RandTest → RandTest_Start → Test_Rand_Deal → RandReTest）与考试实测（RandTest_Start2）。
未注册（授权替身）时：练习每章每题型最多 5 题，模拟考试每题型 3 题，RandTest 提示未注册。"""
import html
import re

import pytest

from conftest import post_form

# 题库 YXJC：第一章（1000）6 道单选、2 道多选、1 道判断；第二章（1001）1 道单选
A_KEYS = {i: 'ABCDE'[i % 5] for i in range(1, 7)}


@pytest.fixture(scope='module')
def bank(site):
    con = site.db('TKdb/YXJC.dll')
    con.execute("INSERT INTO Chapter (Cptid, Chapter, Sbjid, Srcid, Sortid) VALUES (1001, '第二章', 1, 1, 2)")

    def add(table, tid, style, cptid=1000):
        con.execute("INSERT INTO AllTest (TableName, TableID, StyleID, Cptid, Sbjid, SrcID, IsFav) "
                    "VALUES (?, ?, ?, ?, 1, 1, 'FALSE')", (table, tid, style, cptid))
    for i, key in A_KEYS.items():
        con.execute("INSERT INTO ATest (ATestid, Maintitle, A, B, C, D, E, Answer) VALUES (?,?,'甲','乙','丙','丁','戊',?)",
                    (i, '单选题干%d' % i, key))
        add('ATEST', i, 1)
    con.execute("INSERT INTO ATest (ATestid, Maintitle, A, B, C, D, E, Answer) VALUES (7,'第二章单选','甲','乙','丙','丁','戊','A')")
    add('ATEST', 7, 1, 1001)
    for i in (1, 2):
        con.execute("INSERT INTO XTest (XTestid, Maintitle, A, B, C, D, E, Answer) VALUES (?,?,'甲','乙','丙','丁','戊','AC')",
                    (i, '多选题干%d' % i))
        add('XTEST', i, 4)
    con.execute("INSERT INTO PDTest (PDTestid, MainTitle, A, B, Answer) VALUES (1, '判断题干1', '对', '错', 'A')")
    add('PDTEST', 1, 7)
    con.commit()
    con.close()
    return site


def setting(site, field, value):
    con = site.db()
    con.execute("UPDATE UserSetting SET %s=?" % field, (value,))
    con.commit()
    con.close()


def links(text):
    return [html.unescape(u) for u in re.findall(r"""href=['"]([^'"#]+\.aspx[^'"]*)['"]""", text)]


def paper_fields(text):
    """试卷中的隐藏字段 Answer_*/Score_*（CreateTest/CreateWrongTest 用单引号输出）。"""
    return re.findall(r"<input name='((?:Answer|Score)_[^']*)' type='hidden'[^>]*value='([^']*)'", text)


def reply_names(text, table):
    return sorted(set(re.findall(r"name='(Reply_\d+_%s_[^']*)'" % table, text)), key=lambda n: int(n.split('_')[1]))


def result_row(text, caption):
    """成绩表中一行：题数、答对题数、总分、得分、得分率。"""
    m = re.search(r'<td[^>]*>%s</td>((?:\s*<td[^>]*>[^<]*</td>){5})' % re.escape(caption), text)
    assert m, caption
    return re.findall(r'<td[^>]*>([^<]*)</td>', m.group(1))


def tree_select(s, page, tree, text):
    """点击 TreeView 中文字为 text 的结点（Mono 的回发参数形如 sel|0_1）。"""
    m = re.search(r"__doPostBack\(&#39;%s&#39;,&#39;([^&]*)&#39;\)\"[^>]*>(?:&nbsp;)?%s</a>" % (tree, re.escape(text)), page.text)
    assert m, text
    return post_form(s, page.url, {}, page=page, event_target=tree, event_argument=m.group(1))


def test_tree_lists_bank_subject_and_chapters(bank):
    s = bank.session()
    r = s.get(bank.url('index1.aspx?TestType=1'))
    assert '章节练习' in r.text
    for node in ('医学基础', '医学基础题库', '默认来源'):
        r = tree_select(s, r, 'TreeView1', node)
        assert r.status_code == 200
    r = tree_select(s, r, 'TreeView1', '默认科目')
    assert "Train_Test.aspx?Srcid=1&Sbjid=1&Cptid=1000&TKID=1" in r.text and '第一章' in r.text
    assert "Train_Test.aspx?Srcid=1&Sbjid=1&Cptid=1001&TKID=1" in r.text and '第二章' in r.text
    # 模拟考场与考试实测：题库结点打开 RandTest（考试实测带 TestType=3）
    r = tree_select(s, s.get(bank.url('index1.aspx?TestType=2')), 'TreeView1', '医学基础')
    assert 'RandTest.aspx?TKID=1"' in html.unescape(r.text)
    r = tree_select(s, s.get(bank.url('index1.aspx?TestType=3')), 'TreeView1', '医学基础')
    assert 'RandTest.aspx?TKID=1&TestType=3' in html.unescape(r.text)


def test_menu_chain_reaches_chapter_practice(bank):
    s = bank.session()
    r = s.get(bank.url('TK.aspx?TKClassID=1'))
    for target in ('Menu.aspx', 'SourceMenu.aspx', 'Train_Subject.aspx', 'Train_ChapterMenu.aspx', 'Train_Test.aspx'):
        url = [u for u in links(r.text) if u.startswith(target + '?')]
        assert url, target
        r = s.get(bank.url(url[0]))
        assert r.status_code == 200, target
    assert r.text.count('单选题干') == 5
    # 章节页的面包屑回到科目与来源页
    r = s.get(bank.url('Train_ChapterMenu.aspx?Srcid=1&Source=默认来源&Sbjid=1&Subject=默认科目&TKID=1&TKName=题库'))
    for target in ('Train_Subject.aspx', 'SourceMenu.aspx', 'Menu.aspx'):
        url = [u for u in links(r.text) if u.startswith(target + '?')][0]
        assert s.get(bank.url(url)).status_code == 200, target


def test_practice_marks_replies_against_key(bank):
    s = bank.session()
    r = s.get(bank.url('Train_Test.aspx?Srcid=1&Sbjid=1&Cptid=1000&TKID=1'))
    assert r.status_code == 200 and '第一章' in r.text
    a_names = reply_names(r.text, 'ATEST')
    assert len(a_names) == 5                      # 6 道单选，未注册只出 5 道
    x_names = reply_names(r.text, 'XTEST')
    p_names = reply_names(r.text, 'PDTEST')
    assert len(x_names) == 2 and len(p_names) == 1 and '判断题干1' in r.text
    assert 'Test_Deal.aspx' in r.text
    # 下一章可到，第一章没有上一章
    assert 'Train_Test.aspx?Srcid=1&amp;Sbjid=1&amp;Cptid=1001&amp;TKID=1' in r.text
    assert 'Cptid=1000&amp;TKID=1' not in r.text
    first = int(a_names[0].split('_')[3])
    replies = [(a_names[0], A_KEYS[first]),                      # 对
               (a_names[1], 'E' if A_KEYS[int(a_names[1].split('_')[3])] != 'E' else 'A'),  # 错
               (x_names[0], 'A'), (x_names[0], 'C'),              # 多选 AC：对
               (x_names[1], 'A'),                                 # 多选只选 A：错
               (p_names[0], 'A')]                                 # 对
    r = s.post(bank.url('Test_Deal.aspx'), data=paper_fields(r.text) + replies)
    assert r.status_code == 200
    assert result_row(r.text, 'A1/A2型题')[:2] == ['5', '1']
    assert result_row(r.text, 'X型题')[:2] == ['2', '1']
    assert result_row(r.text, '判断题')[:2] == ['1', '1']
    assert result_row(r.text, '合计') == ['8', '3', '8', '3', '37.50 %']
    # 答错与未答的题干标红（3 道未答单选 + 1 错单选 + 1 错多选），并给出正确答案
    assert r.text.count("style='color: #FF0000;'") == 5
    assert r.text.count('正确答案:') >= 8
    # 重新练习回到同一章
    r = post_form(s, bank.url('Test_Deal.aspx'), {}, 'btnReTest', page=r)
    assert 'Cptid=1000' in r.url and r.text.count('单选题干') == 5


def test_practice_answer_link_follows_setting(bank):
    s = bank.session()
    url = bank.url('Train_Test.aspx?Srcid=1&Sbjid=1&Cptid=1001&TKID=1')
    r = s.get(url)
    assert '第二章单选' in r.text and '显示答案' in r.text
    assert 'Cptid=1000&amp;TKID=1' in r.text           # 上一章
    setting(bank, 'ShowTestAnswer', 'FALSE')
    try:
        assert '显示答案' not in s.get(url).text
    finally:
        setting(bank, 'ShowTestAnswer', 'TRUE')


def test_randtest_refuses_unregistered_bank(bank):
    s = bank.session()
    r = s.get(bank.url('RandTest.aspx?TKID=1'))
    assert '未注册用户不能使用此功能' in r.text
    assert "action='RandTest_Start.aspx'" in r.text and "name='Sbjid' value='1'" in r.text
    r = s.get(bank.url('RandTest.aspx?TKID=1&TestType=3'))
    assert "action='RandTest_Start2.aspx'" in r.text and "name='Style7'" not in r.text   # 实测只用客观选择题


def test_mock_exam_draws_marks_and_retakes(bank):
    s = bank.session()
    s.get(bank.url('RandTest.aspx?TKID=1'))       # 选定题库（未注册提示之后页面照样给出设置）
    r = s.post(bank.url('RandTest_Start.aspx'), data=[('Sbjid', '1')] + [('Style%d' % i, '10') for i in range(1, 8)])
    assert r.status_code == 200 and '医学基础题库' in r.text
    a_names = reply_names(r.text, 'ATEST')
    assert len(a_names) == 3                      # 未注册：每题型 3 道
    assert len(reply_names(r.text, 'XTEST')) == 2 and len(reply_names(r.text, 'PDTEST')) == 1
    paper = paper_fields(r.text)
    drawn = sorted(n.split('_')[1] for n, v in paper if n.startswith('Score_'))
    assert len(drawn) == 6
    # 单选全按标准答案作答，其余不答
    replies = [(n, A_KEYS.get(int(n.split('_')[3]), 'A')) for n in a_names]
    r = s.post(bank.url('Test_Rand_Deal.aspx'), data=paper + replies)
    assert result_row(r.text, 'A1/A2型题')[:2] == ['3', '3']
    assert result_row(r.text, '合计') == ['6', '3', '6', '3', '50.00 %']
    assert "action=\"RandReTest.aspx\"" in r.text
    # 重新测试：同一批试题
    r = s.post(bank.url('RandReTest.aspx'), data=paper_fields(r.text))
    assert r.status_code == 200
    assert sorted(n.split('_')[1] for n, v in paper_fields(r.text) if n.startswith('Score_')) == drawn
    r = s.post(bank.url('Test_Rand_Deal.aspx'), data=paper_fields(r.text))
    assert result_row(r.text, '合计')[:2] == ['6', '0']


def test_timed_drill_runs_to_result(bank):
    s = bank.session()
    s.get(bank.url('RandTest.aspx?TKID=1&TestType=3'))
    r = s.post(bank.url('RandTest_Start2.aspx'), data=[('Sbjid', '1'), ('Style1', '10'), ('Style4', '10')])
    assert '开始测试' in r.text
    r = post_form(s, r.url, {}, 'btnStart', page=r)
    seen = []
    for _ in range(10):
        m = re.search(r'id="lbTitle_View(\d)">([^<]+)<', r.text)
        if not m:
            break
        view = m.group(1)
        seen.append(m.group(2))
        r = post_form(s, r.url, {'cbA_View' + view: 'on', 'cbC_View' + view: 'on'}, 'btnNext_View' + view, page=r)
    assert len(seen) == 5                          # 3 道单选 + 2 道多选
    assert result_row(r.text, 'XTEST')[:2] == ['2', '2']   # 多选答 AC 全对
    assert result_row(r.text, '合计')[0] == '5'


def test_practice_needs_login_when_set(bank):
    setting(bank, 'IsTrainTestNeedLogin', 'TRUE')
    try:
        s = bank.session()
        r = s.get(bank.url('index.aspx'))
        assert r.url.endswith('/Login.aspx')
        assert s.get(bank.url('index1.aspx?TestType=1')).url.endswith('/Login.aspx')
        s, _ = bank.login()
        r = s.get(bank.url('index1.aspx?TestType=1'))
        assert 'index1.aspx' in r.url and '医学基础' in r.text
    finally:
        setting(bank, 'IsTrainTestNeedLogin', 'FALSE')


def test_practice_and_mock_refused_during_official_exam(bank):
    import datetime
    now = datetime.datetime.now()
    fmt = '%Y-%m-%d %H:%M:%S'
    con = bank.db()
    con.execute("INSERT INTO ExamLog (ExamLogID, ExamName, ExamStartTime, ExamEndTime, IsExamEnd) VALUES (900, '正式考试', ?, ?, 'FALSE')",
                ((now - datetime.timedelta(hours=1)).strftime(fmt), (now + datetime.timedelta(hours=1)).strftime(fmt)))
    con.commit()
    try:
        s = bank.session()
        r = s.get(bank.url('Train_Test.aspx?Srcid=1&Sbjid=1&Cptid=1000&TKID=1'))
        assert '不能进行章节练习' in r.text and "location.href='index.aspx'" in r.text
        assert 'Reply_' not in r.text                    # 不再出题
        s.get(bank.url('RandTest.aspx?TKID=1'))
        r = s.post(bank.url('RandTest_Start.aspx'), data=[('Sbjid', '1'), ('Style1', '3')])
        assert '不能进行模拟考试' in r.text and "location.href='index.aspx'" in r.text
        assert 'Reply_' not in r.text
        s.get(bank.url('RandTest.aspx?TKID=1&TestType=3'))
        r = s.post(bank.url('RandTest_Start2.aspx'), data=[('Sbjid', '1'), ('Style1', '10')])
        assert '不能进行模拟考试' in r.text and 'var allTime' not in r.text
        assert s.get(bank.url('index.aspx')).status_code == 200
    finally:
        con.execute("DELETE FROM ExamLog WHERE ExamLogID=900")
        con.commit()
        con.close()


def test_a_type_questions_use_script_safe_ids(bank):
    s = bank.session()
    r = s.get(bank.url('Train_Test.aspx?Srcid=1&Sbjid=1&Cptid=1000&TKID=1'))
    args = re.findall(r"SetTestIcon\((color_[^,]*),", r.text)
    assert any('_ATEST_' in a for a in args)
    assert all(re.fullmatch(r'\w+', a) for a in args), args  # “稍后再做”的脚本参数是合法的标识符（A1/A2 中的 / 已替换）
